// Stand-in for the web player's test script: nothing to test.
