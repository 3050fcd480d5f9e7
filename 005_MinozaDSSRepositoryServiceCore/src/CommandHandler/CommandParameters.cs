/*
 * Stores a request's named parameters as strings in one dictionary and converts them on read.
 * Every getter throws KeyNotFoundException for an absent name, which the commands catch to treat
 * the parameter as missing.
 */
namespace Minoza.DSS.RepositoryService.Core.CommandHandler
{
    using System.Collections.Generic;

    internal class CommandParameters
    {
        private Dictionary<string, string> paramDict = new Dictionary<string, string>();

        internal CommandParameters()
        {
        }

        /**
         * Add param name and value.
         */
        internal void Add(string paramName, string paramValue)
        {
            // Dictionary.Add throws on a name already added, so a repeated parameter fails here
            // instead of replacing the first.
            paramDict.Add(paramName, paramValue);
        }

        /**
         * Get string value of parameter.
         */
        internal string GetValueString(string paramName)
        {
            return paramDict[paramName];
        }

        /**
         * Get integer value of parameter.
         */
        internal int GetValueInteger(string paramName)
        {
            string valueStr = GetValueString(paramName);

            // int.Parse throws on a null or non-numeric value, e.g. "12a".
            return int.Parse(valueStr);
        }

        /**
         * Get boolean value of parameter.
         */
        internal bool GetValueBoolean(string paramName)
        {
            string valueStr = GetValueString(paramName);

            // A null value and any text other than yes, true or 1, e.g. "on", give false; case is
            // ignored.
            if (valueStr != null)
            {
                string lowerValue = valueStr.ToLower();

                // Check is 'yes', 'true', or '1'
                if (lowerValue.Equals("yes") || lowerValue.Equals("true") || lowerValue.Equals("1"))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
