// Stand-in for the web player's timer script: a timer is the object literal Game.js gives; none runs.
function SetupTimerData(data) { return data; }
