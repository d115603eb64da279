/*
 * Holds leaderboard entries, each pairing a board string with an int value, in both a string-keyed
 * dictionary and a list that nothing here keeps in step.
 */
using System.Collections.Generic;

namespace AchievementsSystem.Classes { 
public class AchievementsLeaderboardProgress {
    public Dictionary<string, LeaderboardClass> LeaderboardsDictionary = new Dictionary<string, LeaderboardClass>();
    public List<LeaderboardClass> LeaderboardsList = new List<LeaderboardClass>();
	public class LeaderboardClass{
	    public string board;
		public int value;
	}
}
}
