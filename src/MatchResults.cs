/*
 * Serializable holder set once through its constructor with the original own and opponent points,
 * the point difference, the WinnerP and LoserP values, and the win flag.
 */
using System;

[Serializable]
public class MatchResults
{
    public int OrigOwnPts;
    public int OrigOppPts;
    public int PtsDiff;
    public int WinnerP;
    public int LoserP;
    public bool Won;

    public MatchResults(int origOwnPts, int origOppPts, int ptsDiff, bool won, int winnerP, int loserP)
    {
        OrigOwnPts = origOwnPts;
        OrigOppPts = origOppPts;
        PtsDiff = ptsDiff;
        Won = won;
        WinnerP = winnerP;
        LoserP = loserP;
    }
}
