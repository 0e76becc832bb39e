// Stand-in for the web player's player script: the player is the object literal Game.js gives.
function player() { this.Name = ""; }
function SetupPlayerData(data) { return data; }
