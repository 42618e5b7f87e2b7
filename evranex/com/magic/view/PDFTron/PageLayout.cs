/// <summary>
/// Declares callback delegates whose last one or two arguments are passed by ref, plus an enum of
/// page layout modes.
/// </summary>
internal delegate void RefAction<T1, T2, T3, T4>(T1 p0, T2 p1, T3 p2, ref T4 p3);

internal delegate void RefAction<T1, T2, T3, T4, T5>(T1 p0, T2 p1, T3 p2, ref T4 p3, ref T5 p4);

namespace evranex.com.magic.view.PDFTron
{
    public enum PageLayout
    {
        Single,
        Continuous,
        Facing,
        FacingContinuous,
        Cover,
        CoverFacing
    }
}
