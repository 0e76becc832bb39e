// Stand-in for the web player's utilities: on page load it builds the game (SetupGameData, in Game.js)
// and shows the title, the opening message and the room names.
window.addEventListener("load", function () {
    var game = SetupGameData(), text = document.getElementById("MainText"), list = document.createElement("ul");
    document.title = game.Title;
    document.getElementById("RoomTitle").textContent = game.Title;
    text.innerHTML = game.OpeningMessage;
    list.id = "RoomList";
    for (var i = 0; i < game.Rooms.length; i++) {
        list.appendChild(document.createElement("li")).textContent = game.Rooms[i].Name;
    }
    text.appendChild(list);
});
