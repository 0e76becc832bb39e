// Stand-in for the web player's object script: an object is the object literal Game.js gives.
function SetupObjectData(data) { return data; }
