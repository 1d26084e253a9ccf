/*
 * Classifies a Type as numeric, integer, DateTime, DateTimeOffset or boolean, treating Nullable<T>
 * the same as its underlying T. Each check switches on the type's TypeCode. Nullable wrappers
 * report Object, and in that case the check unwraps the underlying type and calls itself once
 * more. A null type always gives false. The generic overloads only pass typeof(T).
 */
using System;

namespace Evrerel.ImportExport
{
    public sealed class TypeCheck
    {
        public static bool IsNumeric(Type type)
        {
            if (type == null)
                return false;

            // Enum types report the TypeCode of their underlying integer, so an enum backed by int
            // counts as numeric here. The Byte, SByte and Char codes are not listed and give
            // false.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Single:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return true;
                case TypeCode.Object:
                    // For example, int? reports Object, its definition is Nullable<>, and the
                    // underlying int reports Int32, so the result is true. Other Object types,
                    // such as classes or BigInteger, give false.
                    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        return IsNumeric(Nullable.GetUnderlyingType(type));
                    }
                    return false;
            }
            return false;
        }

        public static bool IsNumeric<T>()
        {
            return IsNumeric(typeof(T));
        }

        public static bool IsInteger(Type type)
        {
            if (type == null)
                return false;

            // Uses the same cases as IsNumeric without Decimal, Double and Single, so decimal and
            // floating types are not integers.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return true;
                case TypeCode.Object:
                    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        return IsInteger(Nullable.GetUnderlyingType(type));
                    }
                    return false;
            }
            return false;
        }

        public static bool IsInteger<T>()
        {
            return IsInteger(typeof(T));
        }

        public static bool IsDateTimeOffset(Type type)
        {
            if (type == null)
                return false;

            // DateTimeOffset has no TypeCode of its own and reports Object, so it is compared
            // directly instead of through a switch.
            if (type == typeof(DateTimeOffset))
            {
                return true;
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                return IsDateTimeOffset(Nullable.GetUnderlyingType(type));
            }

            return false;
        }

        public static bool IsDateTimeOffset<T>()
        {
            return IsDateTimeOffset(typeof(T));
        }

        public static bool IsDateTime(Type type)
        {
            if (type == null)
                return false;

            // DateTime? goes through the Object case, unwraps to DateTime and gives true.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.DateTime:
                    return true;
                case TypeCode.Object:
                    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        return IsDateTime(Nullable.GetUnderlyingType(type));
                    }
                    return false;
            }
            return false;
        }

        public static bool IsDateTime<T>()
        {
            return IsDateTime(typeof(T));
        }

        public static bool IsBoolean(Type type)
        {
            if (type == null)
                return false;

            // Only Boolean and Nullable<bool> give true; strings such as "Yes" are not considered,
            // since only the type is checked.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    return true;
                case TypeCode.Object:
                    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        return IsBoolean(Nullable.GetUnderlyingType(type));
                    }
                    return false;
            }
            return false;
        }

        public static bool IsBoolean<T>()
        {
            return IsBoolean(typeof(T));
        }
    }
}
