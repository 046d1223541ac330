/*
 * Declares marker attributes: one flags a class for compact serialization, and the other,
 * repeatable on a property, records an order number and a group name, which the one-argument
 * constructor sets to an empty string.
 */
using System;

namespace Mivolin.Thumbnails.CodeGeneration;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class CompactSerializableAttribute : Attribute
{
    public CompactSerializableAttribute()
    {
    }
}

[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
public class CompactSerializablePropertyAttribute : Attribute
{
    public int Order { get; protected set; }
    public string GroupName { get; set; }
    public CompactSerializablePropertyAttribute(int order)
    {
        Order = order;
        GroupName = string.Empty;
    }
    public CompactSerializablePropertyAttribute(int order, string groupName)
    {
        Order = order;
        GroupName = groupName;
    }
}
