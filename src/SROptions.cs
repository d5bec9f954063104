/*
 * Holds debug actions, grouped by Category, that add money or crushed amount to Player.Instance. A
 * single static instance is reached through Current. It also raises PropertyChanged on request and
 * declares attribute types carrying range, step, sort order and display name metadata.
 */
using System;
using System.ComponentModel;
using Crusher.Core;

public class SROptions
{
    /// <summary>
    /// Created once when the type is first used; Current always returns this same instance.
    /// </summary>
    private static readonly SROptions _current = new SROptions();

    public static SROptions Current
    {
        get { return _current; }
    }

    #region Property change notifications

    public event SROptionsPropertyChanged PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged with this instance and the given name. With no subscribers, nothing
    /// happens.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, propertyName);
    }

    #endregion

    #region Actual options and their categories
    #region Money
    [Category("Money")]
    public void Add1k()
    {
        Player.Instance.playerMoney += 1000;
    }
    [Category("Money")]
    public void Add10k()
    {
        Player.Instance.playerMoney += 10000;
    }
    [Category("Money")]
    public void Add100k()
    {
        Player.Instance.playerMoney += 100000;
    }
    #endregion

    #region CrushedOre
    [Category("CrushedOre")]
    public void Add1k_Crushed()
    {
        // DisplayCash shows crushedAmount divided by 1000, so this adds 1.000 T on screen.
        Player.Instance.crushedAmount += 1000;
    }
    [Category("CrushedOre")]
    public void Add10k_Crushed()
    {
        Player.Instance.crushedAmount += 10000;
    }
    [Category("CrushedOre")]
    public void Add100k_Crushed()
    {
        Player.Instance.crushedAmount += 100000;
    }
    #endregion
    #endregion
    #region Utility

    /// <summary>
    /// Range metadata for a numeric property. The constructor stores min and max as given, without
    /// checking their order.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        public readonly double Max;

        public readonly double Min;

        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    /// <summary>
    /// Step-size metadata for a numeric property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        public readonly double Increment;

        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    /// <summary>
    /// Ordering value for a property or method, stored as given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : Attribute
    {
        public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    /// <summary>
    /// Display name for a property or method, stored as given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public readonly string Name;

        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }

    #endregion
}
