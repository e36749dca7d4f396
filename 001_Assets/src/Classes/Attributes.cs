using UnityEngine;
using System;

/// <summary>
/// Resource paths should be specified as strings, but this attribute converts the string into a ResourceSelector control in the inspector
/// </summary>
public class ResourcePathAttribute : PropertyAttribute
{
    public ResourcePathAttribute()
    {
    }

    public ResourcePathAttribute(Paths path, Layers layer)
    {
    }
}

/// <summary>
/// Marks a type to not show up in a inspector.
/// </summary>
public class HideInNormalInspectorAttribute : PropertyAttribute
{
}

/// <summary>
/// Makes it so you can't edit a field, make it read-only.
/// </summary>
public class NotEditableAttribute : PropertyAttribute
{
}

/// <summary>
/// Makes it so you can view, but NOT edit the value of a property. Identical to [NotEditable].
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}

/// <summary>
/// Allows for a enum to be broken up into categories, as long as each category has the same number of entries.
/// </summary>
public class EnumCategoryAttribute : PropertyAttribute
{
    int _enumLength;
    string[] _categories;

    /// <summary>
    /// Using this constructor will automatically divide your enum up in categories based on how many entries there are per category (enumLength).
    /// </summary>
    public EnumCategoryAttribute(int numberOfEntries = 0)
    {
        _enumLength = numberOfEntries;
        _categories = null;
    }

    /// <summary>
    /// Using this constructor allows you to name each category in the order that you want them in, but assumes that there are an equal number of enum entries in each category.
    /// </summary>
    public EnumCategoryAttribute(params string[] categoryNames)
    {
        _enumLength = 0;
        _categories = categoryNames;
    }

    /// <summary>
    /// Using this constructor will allow you to name each category in the order that you want them in. Remember that each category must have the same number of entries, specified by enumLength. If each category doesn't have the same number of entries, this will break.
    /// </summary>
    public EnumCategoryAttribute(int numberOfEntries, params string[] categoryNames)
    {
        _enumLength = numberOfEntries;
        _categories = categoryNames;
    }

    /// <summary>
    /// Returns true if the user supplied categories names.
    /// </summary>
    public bool SuppliedCategories
    {
        get { return _categories != null; }
    }

    /// <summary>
    /// Returns the Enum's length (how many entries per category).
    /// </summary>
    public int EnumLength
    {
        get { return _enumLength; }
    }

    /// <summary>
    /// Returns the categories that were passed manually by the user. Can return null.
    /// </summary>
    public string[] Categories
    {
        get { return _categories; }
    }
}
