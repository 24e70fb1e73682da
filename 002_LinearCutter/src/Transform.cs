/*
 * An abstract named and labelled mapping of one double to another. Subclasses define both Forward
 * and Inverse, and callers read the name and label through the getters.
 */
using System.Runtime.InteropServices;

[ComVisible(false)]
public abstract class Transform
{
    // the label
    protected string label;

    // the name
    protected string name;

    public Transform(string nameText, string labelText)
    {
        label = labelText;
        name = nameText;
    }

    // Returns the label
    public string GetLabel()
    {
        return label;
    }

    // Returns the name
    public string GetName()
    {
        return name;
    }

    /// <summary>
    /// Each subclass supplies the mapping in both directions.
    /// </summary>
    public abstract double Forward(double a);

    public abstract double Inverse(double a);
}
