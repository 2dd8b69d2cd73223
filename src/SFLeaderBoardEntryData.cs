/*
 * Holds one leaderboard row's player details, rank, score, picture and invite flag as plain public
 * fields with defaults.
 */
using UnityEngine;

public class SFLeaderBoardEntryData
{
    public string FirstName = null;
    public string LastName = null;
    public string FacebookId = null;
    public int Rank = 0;
    public float Score = 0;
    public bool Invitable = true;
    public Texture2D Picture = null;
    public string PictureLink = null;
    public string Country = string.Empty;

    public SFLeaderBoardEntryData()
    {

    }
}
