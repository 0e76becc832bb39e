// Stand-in for the web player's custom property script: properties stay as the data gives them.
