namespace evranex.com.magic.vm.externalComponents
{
    /// <summary>
    /// Names of the functions an analytics statement is filed under.
    /// </summary>
    public static class FunctionOrderMapping
    {
        public const string Product = "product";
    }
}
