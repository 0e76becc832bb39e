// Stand-in for the web player's room script: a room is the object literal Game.js gives (Name, UniqueID, SDesc, Description, Exits, ...).
function SetupRoomData(data) { return data; }
