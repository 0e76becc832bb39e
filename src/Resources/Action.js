// Stand-in for the web player's action script: the stand-in player runs no actions.
