// Stand-in for the global BigInteger class the game links: the calls the game makes, handed on to
// System.Numerics.BigInteger.
public class BigInteger
{
    private readonly System.Numerics.BigInteger _value;

    public BigInteger(int value)
    {
        _value = value;
    }

    public BigInteger(string value)
    {
        _value = string.IsNullOrEmpty(value) ? System.Numerics.BigInteger.Zero : System.Numerics.BigInteger.Parse(value);
    }

    private BigInteger(System.Numerics.BigInteger value)
    {
        _value = value;
    }

    public static implicit operator BigInteger(int value) => new BigInteger(value);
    public static explicit operator BigInteger(float value) => new BigInteger(new System.Numerics.BigInteger(value));

    public static BigInteger operator +(BigInteger a, BigInteger b) => new BigInteger(a._value + b._value);
    public static BigInteger operator -(BigInteger a, BigInteger b) => new BigInteger(a._value - b._value);
    public static BigInteger operator *(BigInteger a, BigInteger b) => new BigInteger(a._value * b._value);

    public static bool operator <(BigInteger a, BigInteger b) => a._value < b._value;
    public static bool operator >(BigInteger a, BigInteger b) => a._value > b._value;
    public static bool operator <=(BigInteger a, BigInteger b) => a._value <= b._value;
    public static bool operator >=(BigInteger a, BigInteger b) => a._value >= b._value;

    public override bool Equals(object obj) => obj is BigInteger other && _value == other._value;

    public override int GetHashCode() => _value.GetHashCode();

    public override string ToString() => _value.ToString();
}
