/*
 * Helpers for repeating and indenting strings, culture-independent number parsing, and substring,
 * prefix, suffix and file-name extraction that shorten or fall back to the input when bounds run
 * past the end.
 */
using System;
using System.Globalization;
using UnityEngine.Assertions;

public static class StringUtils
{
    public const string EmptyString = "";
    private const string c_sIndent = "\t";
    
    public static string MultiplyString(string _sString, int _nMultiplyCount)
    {
        string sStringWithMultiply = EmptyString;

        for (int i = 0; i < _nMultiplyCount; i++)
        {
            sStringWithMultiply += _sString;
        }
        
        return sStringWithMultiply;
    }

    public static string IndentString(string _sString, int _nIndentCount)
    {
        string sIndentWithMultiply = MultiplyString(c_sIndent, _nIndentCount);
        
        // Tabs go before the first line and after every newline, so "a\nb" with count 1 becomes
        // "\ta\n\tb"; a count of zero or less leaves the text unchanged.
        return sIndentWithMultiply + _sString.Replace("\n", "\n" + sIndentWithMultiply);
    }
    
    public static bool SafeTryParseBool(string _sString, out bool _bResult)
    {
        return bool.TryParse(_sString, out _bResult);
    }
    
    public static bool SafeTryParseInt32(string _sString, out int _nResult)
    {
        // Invariant culture with NumberStyles.Number accepts comma group separators whatever the
        // device locale, so "1,234" gives 1234; exponents such as "1e3" are rejected.
        return int.TryParse(_sString, NumberStyles.Number, CultureInfo.InvariantCulture, out _nResult);
    }
    
    public static bool SafeTryParseFloat(string _sString, out float _fResult)
    {
        return float.TryParse(_sString, NumberStyles.Number, CultureInfo.InvariantCulture, out _fResult);
    }
    
    // @NOTE : Extensions
    public static string SafeSubstring(this string _sInput, int _nStartIndex, int _nLength)
    {
        // When the range runs past the end the tail from the start index is returned, so "abcdef"
        // with start 4 and length 5 gives "ef"; a start at or past the end gives an empty string.
        if (_sInput.Length >= _nStartIndex + _nLength)
        {
            return _sInput.Substring(_nStartIndex, _nLength);
        }
        
        if (_sInput.Length > _nStartIndex)
        {
            if (_nStartIndex > 0)
            {
                return _sInput.Substring(_nStartIndex);
            }
            
            return _sInput;
        }
        
        // error
        return string.Empty;
    }

    public static string SafePrefix(this string _sInput, char _cSplitToken)
    {
        if (_sInput.Contains(_cSplitToken.ToString()) == false)
        {
            return _sInput;
        }
        
        int nIndexOf = _sInput.IndexOf(_cSplitToken);
        if (nIndexOf < 0)
        {
            return _sInput;
        }

        // Text before the first token: "a.b.c" with '.' gives "a".
        return _sInput.SafeSubstring(0, nIndexOf);
    }
    
    public static string SafeSuffix(this string _sInput, char _cSplitToken)
    {
        if (_sInput.Contains(_cSplitToken.ToString()) == false)
        {
            return _sInput;
        }
        
        int nLastIndexOf = _sInput.LastIndexOf(_cSplitToken);
        if (nLastIndexOf < 0)
        {
            return _sInput;
        }

        // Keeps the last token itself, and passing the full length sends SafeSubstring to its tail
        // branch: "a.b.c" with '.' gives ".c".
        return _sInput.SafeSubstring(nLastIndexOf, _sInput.Length);
    }
    
    // /Library/6914e806/Levels/a579e0/05023b.unity.assets.bundle
    // 05023b
    public static string CalcFNameWithoutExtension(string _sFPath)
    {
        // Adding one steps past the '/', and a path with no '/' gives 0, so the substring is the
        // whole path.
        int nLastFSeperatorIndex = _sFPath.LastIndexOf('/') + 1;
        string sFNameToBeTested;
        
        if (nLastFSeperatorIndex < 0)
        {
            // can not find
            sFNameToBeTested = _sFPath;
        }
        else
        {
            // found end fSeperator
            sFNameToBeTested = _sFPath.Substring(nLastFSeperatorIndex);
        }

        // Cuts at the first dot, so every extension part is dropped and a name starting with '.'
        // yields an empty string.
        int nFirstExtensionDotIndex = sFNameToBeTested.IndexOf('.');
        if (nFirstExtensionDotIndex < 0)
        {
            // extension dot is not found
            return sFNameToBeTested;
        }

        // removed extensions
        return sFNameToBeTested.Substring(0, nFirstExtensionDotIndex);
    }
}
