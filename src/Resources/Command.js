// Stand-in for the web player's command script: the stand-in player runs no commands.
