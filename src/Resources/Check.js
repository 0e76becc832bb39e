// Stand-in for the web player's condition checks: the stand-in player checks nothing.
