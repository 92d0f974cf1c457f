/*
 * Static tally of a match decided by two wins or two losses. It holds the round number, the win
 * and loss counts, and for each player an array of ROUND_SIZE PlayData slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoundData{

    public const int ROUND_SIZE = 3;

    public static int roundNum = 0;
    public static int win = 0;
    public static int lose = 0;
    public static List<PlayData[]> datas = new List<PlayData[]>();

    /// <summary>
    /// Starts a match with two player rows of empty round slots.
    /// </summary>
    public static void clear() {
        roundNum = 0;
        win = 0;
        lose = 0;
        datas = new List<PlayData[]>();
        for (int i = 0; i < 2; i++) {
            datas.Add(new PlayData[ROUND_SIZE]);
        }
    }

    public static void setScore(List<PlayerUI> players, int turnCount) {
        for (int i = 0; i < players.Count; i++) {
            // Adds rows for any players beyond the two that clear created.
            if (datas.Count <= i) {
                datas.Add(new PlayData[ROUND_SIZE]);
            }
            // roundNum counts from 1 here, so it must be between 1 and ROUND_SIZE before this
            // call; time is always stored as 0.
            datas[i][roundNum - 1] = new PlayData(players[i].cubeCount, players[i].toDefeatEnemies, 0, turnCount);
        }
        Board.updateFlg = true;
    }

    /// <summary>
    /// Returns 1 once two rounds are won and 2 once two are lost; otherwise 0, while the match is
    /// undecided.
    /// </summary>
    public static int judge() {
        if (win > 1) {
            return 1;
        } else if (lose > 1) {
            return 2;
        }
        return 0;
    }
}
