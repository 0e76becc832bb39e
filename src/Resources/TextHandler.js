// Stand-in for the web player's text replacement script: text is shown as the game gives it.
