// Stand-in for the web player's variable script: a variable is the object literal Game.js gives.
function SetupVariableData(data) { return data; }
