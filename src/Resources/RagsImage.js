// Stand-in for the web player's image script: an image is the object literal Game.js gives.
function SetupImageData(data) { return data; }
