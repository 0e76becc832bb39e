// Stand-in for the Modernizr 2.0.6 library: the stand-in scripts test no browser features.
