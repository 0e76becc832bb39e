// Stand-in for the web player's input data script: the stand-in player asks for no input.
