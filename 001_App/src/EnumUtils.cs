using System;

public static class EnumUtils
{
    public static T[] GetValues<T>() where T : Enum
    {
        return (T[])Enum.GetValues(typeof(T));
    }

    public static int CalcValueCount<T>() where T : Enum
    {
        return GetValues<T>().Length;
    }

    /// <summary>
    /// Consider put the thrown exception to High Depature,
    /// hence pop out the exception for error investigation and catch it.
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="_eValue"></param>
    /// <returns></returns>
    public static int EnumToInt<TValue>(this TValue _eValue) where TValue : Enum
    {
        return (int)(object)_eValue;
    }

    /// <summary>
    /// No range check is made: undefined values produce an enum value that has no name. Enums whose
    /// underlying type is not int throw.
    /// </summary>
    public static TValue IntToEnum<TValue>(int _nValue) where TValue : Enum
    {
        return (TValue)(object)_nValue;
    }

    /// <summary>
    /// Cast a integer to an enum. Need to specify exact type.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="_nIdx"></param>
    /// <returns></returns>
    public static T IntCast<T>(this int _nIdx) where T : Enum
    {
        return (T)(object)_nIdx;
    }

    /// <summary>
    /// Returns null for a value that has no name, and returns one of the names if several names
    /// share the value.
    /// </summary>
    public static string EnumToString<TValue>(this TValue _eValue) where TValue : Enum
    {
        return Enum.GetName(typeof(TValue), _eValue);
    }

    /// <summary>
    /// Throws if T is not an enum, or if the enum's underlying type is not int.
    /// </summary>
    public static bool IsDefined<T>(int _nValue) where T : struct, IConvertible
    {
        return Enum.IsDefined(typeof(T), _nValue);
    }

    public static bool IsDefined<T>(T _eValue) where T : struct, IConvertible
    {
        return Enum.IsDefined(typeof(T), _eValue);
    }
}
