/*
 * Holds a timed score multiplier and copies it into the player's OverallScoreMultiplier; Init must
 * run before AddTime or Update.
 */
using System;
using UnityEngine;

[Serializable]
public class ScoreDoubler
{
    public float TimeLeftScoreMultiplied { get; private set; }

    public float ScoreMultiplier { get; private set; }

    Player _Player;

    public void Init(Player inPlayer)
    {
        _Player = inPlayer;
        ScoreMultiplier = _Player.OverallScoreMultiplier;
    }

    public void AddTime(float timeToSet, float scoreMultToSet)
    {
        // An equal or higher multiplier replaces the current one and restarts its timer. At 2x
        // with 5 s left, AddTime(3, 2) sets 3 s, while AddTime(10, 1.5) is ignored.
        if(scoreMultToSet >= ScoreMultiplier)  // Favor higher multiplier or later timer start
        {
            ScoreMultiplier = scoreMultToSet;
            TimeLeftScoreMultiplied = timeToSet;
            _Player.OverallScoreMultiplier = ScoreMultiplier;
        }
    }

    public void Update()
    {
        // A multiplier of 1 means inactive, so there is no countdown, and paused time is not
        // counted.
        if (!GameClock.Instance.IsPaused && ScoreMultiplier != 1)
        {
            TimeLeftScoreMultiplied -= Time.deltaTime;
            if (TimeLeftScoreMultiplied <= 0)
            {
                EndScoreDoubler();
            }
        }
    }

    public void EndScoreDoubler()
    {
        TimeLeftScoreMultiplied = 0f;
        ScoreMultiplier = 1f;
        _Player.OverallScoreMultiplier = 1f;
    }
}
