namespace Crusher.Enums
{
    /// <summary>
    /// The special conditions that unlock a wheel; Settings finishes them through its links.
    /// </summary>
    public enum WheelCondition
    {
        FacebookLink,
        IdleWorldLink,
        IdleCastleLink
    }
}
