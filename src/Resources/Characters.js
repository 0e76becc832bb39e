// Stand-in for the web player's character script: a character is the object literal Game.js gives.
function SetupCharacterData(data) { return data; }
