namespace Assets.Scripts
{
    /// <summary>
    /// A unit type and its current weight in the probability strategy's draw.
    /// </summary>
    public class UnitProbInfo
    {
        public int UnitId { get; set; }

        public float Probability { get; set; }
    }
}
