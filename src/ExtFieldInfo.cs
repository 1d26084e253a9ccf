/*
 * Reads and writes one named member of an object. The member is either a public field or property
 * found by reflection, or a property of a JSON object when the source is a JsonNode or the field
 * is custom. The constructor fixes the mode once. With no class type the field is custom and
 * FieldType comes from the caller. Otherwise fields are tried before properties, and FieldType is
 * taken from whichever is found. GetValue and SetValue then branch on these flags. The generic
 * subclass fixes the class to T and can take the member name from a lambda.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Nodes;

namespace Evrerel.ImportExport
{
    /// <summary>
    /// ExtFieldInfo
    /// </summary>
    public class ExtFieldInfo
    {
        protected FieldInfo field;
        protected PropertyInfo property;

        /// <summary>
        /// True when a field was found. False means the property path, and property itself may be
        /// null if the name matched nothing.
        /// </summary>
        protected bool isField;

        /// <summary>
        /// if it's a custom field, it's not an actual field of Model.
        /// When serializing, it's a property of the dynamic field.
        /// </summary>
        protected bool isCustom;

        /// <summary>
        /// field name
        /// </summary>
        public string FieldName { get; set; }

        public Type FieldType { get; set; }

        public object GetValue(object source)
        {
            // A JsonNode source takes the JSON path even for reflected fields, so one column works
            // on both typed objects and JSON rows. A custom field given a non-JSON source yields
            // null.
            if (isCustom || source is JsonNode)
            {
                var json = source as JsonNode;
                if (json == null)
                    return null;
                var jsonVal = json[FieldName];
                // A missing property and a JSON null both return null here, so the type's default
                // is never produced. For example, {"Age":null} with FieldType int gives null, not
                // 0.
                if (jsonVal == null)
                    return null;

                // The node is deserialized into FieldType, so the JSON value must fit that type.
                // For example, the string "5" for an int field throws a JsonException under
                // default options.
                return JsonSerializer.Deserialize(jsonVal, FieldType);
            }

            // When neither a field nor a property matched, property is null and the read gives
            // null instead of throwing.
            return isField ? field.GetValue(source)
                   : property == null ? null : property.GetValue(source);
        }

        public void SetValue(object source, object value)
        {
            if (isCustom || source is JsonNode)
            {
                // Replaces the JSON property with the serialized value. Only a custom field on a
                // non-JSON object throws.
                if (source is JsonNode)
                    ((JsonNode)source)[FieldName] = JsonSerializer.SerializeToNode(value);
                else
                    throw new InvalidOperationException("Custom field cannot set value.");
                return;
            }
            // With no matching member, the write is skipped without an error.
            if (isField) field.SetValue(source, value);
            else if (property != null) property.SetValue(source, value);
        }

        protected ExtFieldInfo() { }

        /// <summary>
        /// ExtFieldInfo constructor
        /// </summary>
        /// <param name="fieldName">the name of the field</param>
        /// <param name="classType">the type of the class contained the field</param>
        /// <param name="fieldType">the type of the field</param>
        public ExtFieldInfo(string fieldName, Type classType, Type fieldType)
        {
            FieldName = fieldName;
            if (classType == null)
            {
                // for customized fields
                isCustom = true;
                FieldType = fieldType;
            }
            else
            {
                isCustom = false;
                field = classType.GetField(fieldName);

                if (field == null)
                {
                    isField = false;
                    property = classType.GetProperty(fieldName);
                    FieldType = property?.PropertyType;
                }
                else
                {
                    isField = true;
                    FieldType = field?.FieldType;
                }
            }
        }
    }

    public class ExtFieldInfo<T> : ExtFieldInfo where T : class
    {
        public ExtFieldInfo(Expression<Func<T, object>> field)
        {
            var body = GetExpressionBody(field);

            // Only the outermost member's name is kept; see GetExpressionBody for the lambda
            // shapes that are accepted.
            SetExtFieldInfo(body.Member.Name);
        }

        public ExtFieldInfo(string fieldName)
        {
            SetExtFieldInfo(fieldName);
        }

        /// <summary>
        /// Rebuilds the accessor by reflection from the name instead of copying the other
        /// instance's flags.
        /// </summary>
        public ExtFieldInfo(ExtFieldInfo<T> extField) : this(extField.FieldName)
        {
        }

        private void SetExtFieldInfo(string fieldName)
        {
            Type classType = typeof(T);
            // Never custom, because T always supplies the class to reflect on.
            isCustom = false;

            FieldName = fieldName;
            field = classType.GetField(fieldName);

            if (field == null)
            {
                isField = false;
                property = classType.GetProperty(fieldName);
                FieldType = property?.PropertyType;
            }
            else
            {
                isField = true;
                FieldType = field?.FieldType;
            }
        }

        public object GetValue(T source)
        {
            return base.GetValue(source);
        }

        public void SetValue(T source, object value)
        {
            base.SetValue(source, value);
        }

        private MemberExpression GetExpressionBody(Expression<Func<T, object>> expression)
        {
            // Members of reference type appear directly as a MemberExpression. Value-type members
            // are wrapped in a Convert node because the lambda returns object, so that operand is
            // unwrapped. Any other body, such as a method call, fails the cast with
            // InvalidCastException.
            if (expression.Body is MemberExpression)
                return (MemberExpression)expression.Body;
            else
            {
                var op = ((UnaryExpression)expression.Body).Operand;
                return (MemberExpression)op;
            }
        }
    }
}
