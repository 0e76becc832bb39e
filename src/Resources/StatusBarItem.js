// Stand-in for the web player's status bar script: an item is the object literal Game.js gives.
function SetupStatusBarData(data) { return data; }
