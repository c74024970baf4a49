/*
 * Reads the Description attribute of an enum value through reflection.
 */
using System.ComponentModel;
using System.Reflection;

namespace DALVINOR.Inbox.Mobile.Core.Utilities
{
    public static class EnumUtilities
    {
        public static string GetDescription(this Enum value)
        {
            // ToString gives a member name only for a defined single value. Flag combinations and
            // undefined numbers match no member, so they yield an empty string.
            MemberInfo[] memberInfo = value.GetType().GetMember(value.ToString());
            if (memberInfo.Length <= 0)
            {
                return string.Empty;
            }

            // An empty string is also returned when the member has no Description attribute.
            object[] descriptionAttributes = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), inherit: false);

            if (!descriptionAttributes.Any())
            {
                return string.Empty;
            }

            return ((DescriptionAttribute)descriptionAttributes.ElementAt(0)).Description;
        }

    }
}
