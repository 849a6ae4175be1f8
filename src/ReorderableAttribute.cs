/*
 * Property attribute holding display options for a reorderable list: an element header text,
 * whether header numbering starts at zero, and whether each element is drawn on a single line.
 */
using UnityEngine;

public class ReorderableAttribute : PropertyAttribute
{
    public string ElementHeader { get; protected set; }
    public bool ElementSingleLine { get; protected set; }
    public bool HeaderZeroIndex { get; protected set; }

    public ReorderableAttribute()
    {
        ElementHeader = string.Empty;
        HeaderZeroIndex = false;
        ElementSingleLine = false;
    }

    /// <summary>
    /// A bare [Reorderable] binds to the parameterless constructor, where HeaderZeroIndex is false;
    /// here it defaults to true.
    /// </summary>
    public ReorderableAttribute(string headerString = "", bool isZeroIndex = true, bool isSingleLine = false)
    {
        ElementHeader = headerString;
        HeaderZeroIndex = isZeroIndex;
        ElementSingleLine = isSingleLine;
    }
}
