using System;

namespace FENRANO.Localization.Culture
{
    /// <summary>
    /// A culture by its code, such as en-US; equal codes are the same culture.
    /// </summary>
    public class CultureDefinition
    {
        public string Code { get; private set; }

        public CultureDefinition(string code)
        {
            Code = code;
        }

        public string Language
        {
            get { return Code.Split('-')[0]; }
        }

        public override bool Equals(object obj)
        {
            return obj is CultureDefinition other && string.Equals(Code, other.Code, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return Code.ToLowerInvariant().GetHashCode();
        }

        public override string ToString()
        {
            return Code;
        }
    }

    public enum LanguageCode
    {
        EN_US
    }
}
