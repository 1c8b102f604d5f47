/// <summary>
/// NONE is 0, the value an unassigned PaperBank field holds.
/// </summary>
public enum PaperBank
{
    PAPER_BANK_NONE = 0,
    PAPER_BANK_CEIT = 1,
    PAPER_BANK_GESP = 2,
    PAPER_BANK_YCL = 3,
    PAPER_BANK_NCT = 4,
    PAPER_BANK_CSP = 5,
    PAPER_BANK_NOC = 6,
    PAPER_BANK_CEIC = 7,
    PAPER_BANK_LANQIAO = 8,
    /// <summary>
    /// MAX is one past the last real bank, so real banks satisfy NONE &lt; value &lt; MAX.
    /// </summary>
    PAPER_BANK_MAX = 9
}

/// <summary>
/// Class values come in blocks of ten by bank, with bank n starting at (n-1)*10+1; LANQIAO = 8
/// gives 71 to 73.
/// </summary>
public enum PaperClass
{
    PAPER_CLASS_NONE = 0,
    PAPER_CLASS_CEIT_ROBOT = 1,
    PAPER_CLASS_CEIT_SHAPE = 2,
    PAPER_CLASS_CEIT_PYTHON = 3,
    PAPER_CLASS_CEIT_C = 4,
    PAPER_CLASS_CEIT_UAV = 5,
    PAPER_CLASS_GESP_SHAPE = 11,
    PAPER_CLASS_GESP_PYTHON = 12,
    PAPER_CLASS_GESP_CPP = 13,
    PAPER_CLASS_YCL_SHAPE = 21,
    PAPER_CLASS_YCL_PYTHON = 22,
    PAPER_CLASS_YCL_CPP = 23,
    PAPER_CLASS_YCL_TECH = 24,
    PAPER_CLASS_NCT_SCRATCH = 31,
    PAPER_CLASS_NCT_PYTHON = 32,
    PAPER_CLASS_NCT_CPP = 33,
    PAPER_CLASS_NCT_KITTEN = 34,
    PAPER_CLASS_CSP_CSPJ = 41,
    PAPER_CLASS_CSP_CSPS = 42,
    PAPER_CLASS_CSP_BCSPX = 43,
    PAPER_CLASS_NOC_SCRATCH = 51,
    PAPER_CLASS_NOC_PYTHON = 52,
    PAPER_CLASS_NOC_CPP = 53,
    PAPER_CLASS_NOC_KITTEN = 54,
    PAPER_CLASS_NOC_NEMO = 55,
    PAPER_CLASS_CEIC_SHAPE = 61,
    PAPER_CLASS_CEIC_PYTHON = 62,
    PAPER_CLASS_CEIC_CPP = 63,
    PAPER_CLASS_LANQIAO_SCRATCH = 71,
    PAPER_CLASS_LANQIAO_PYTHON = 72,
    PAPER_CLASS_LANQIAO_CPP = 73,
    /// <summary>
    /// MAX is one above the highest class, and the values are sparse, so a number below MAX need
    /// not name a class.
    /// </summary>
    PAPER_CLASS_MAX = 74
}
