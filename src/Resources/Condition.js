// Stand-in for the web player's condition script: the stand-in player tests no conditions.
