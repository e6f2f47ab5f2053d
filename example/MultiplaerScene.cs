namespace Example
{
    internal static class MultiplaerScene
    {
        public static void Build()
        {
        }
    }
}
