// Stand-in for the web player's exit script: exits stay as the room data gives them.
