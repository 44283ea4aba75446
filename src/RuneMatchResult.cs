/// <summary>
/// The outcome of testing one square for matches; Reset clears the success flag, count, tested
/// square, mMatchesVert and mMatchesHoriz, but leaves the two *Squares arrays.
/// </summary>
public struct RuneMatchResult
{
    public bool mMatchSuccess;
    public int mMatchCount;
    public Square[] mMatchesVert;
    public Square[] mMatchesHoriz;
    public Square[] mMatchesVertSquares;
    public Square[] mMatchesHorizSquares;
    public SquareInfo mSqTested;

    public void Reset()
    {
        mMatchesVert = null;
        mMatchesHoriz = null;
        mSqTested = new SquareInfo();
        mMatchSuccess = false;
        mMatchCount = 0;
    }
}
