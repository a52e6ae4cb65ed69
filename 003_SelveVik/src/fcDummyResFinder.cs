namespace SelveVik
{
    // dummy class for locating the resources that are part of this assembly
    public class fcDummyResFinder
    {
    }
}
