/*
 * One player's result for a round; the constructor takes cube, enemy, time and turn in that order,
 * which is not the field order.
 */
using UnityEngine;

public class PlayData{
    public int cube;
    public int time;
    public int turn;
    public int enemy;

    public PlayData(int cube, int enemy, int time, int turn) {
        this.cube = cube;
        this.enemy = enemy;
        this.time = time;
        this.turn = turn;
    }
}
