namespace Vectors
{
    // Compares the items at two indices of a vector: < 0, 0 or > 0.
    public delegate int CompareFunc(int Index1, int Index2);

    // Which coordinate of a PointD a PointDVector sorts and rounds by.
    public enum PointDRoundMode
    {
        by_X,
        by_Y,
        by_XY,
        by_Distance
    }
}
