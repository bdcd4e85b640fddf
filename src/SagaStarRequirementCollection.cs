/*
 * Groups the requirements for one star. A JSON array becomes one requirement per element, and any
 * other node becomes a single requirement. IsSatisfied needs every requirement met, and ToString
 * joins their descriptions with newlines.
 */
using System.Collections.Generic;
using SimpleJSON;
using System.Text;

public class SagaStarRequirementCollection
{
    List<SagaStarRequirement> _Requirements = new List<SagaStarRequirement>();

    public SagaStarRequirementCollection(JSONNode inNode)
    {
        var asArray = inNode.AsArray;

        // SimpleJSON's AsArray gives null for a node that is not an array, so the whole node is
        // read as one requirement.
        if (asArray != null)
        {
            foreach(var child in asArray)
            {
                _Requirements.Add(new SagaStarRequirement(child));
            }
        }
        else
        {
            _Requirements.Add(new SagaStarRequirement(inNode));
        }
    }

    public bool IsSatisfied(Player inPlayer)
    {
        // Stops at the first unmet requirement. An empty list counts as satisfied.
        for (int i = 0, count = _Requirements.Count; i < count; ++i)
        {
            if (_Requirements[i].IsSatisfied(inPlayer) == false)
            {
                return false;
            }
        }
        return true;
    }

    public override string ToString()
    {
        var builder = new StringBuilder();
        var count = _Requirements.Count;
        var lastIndex = count - 1;
        for (var i = 0; i < count; ++i)
        {
            builder.Append(_Requirements[i].ToString());
            // Separators go only between entries: three requirements give two newlines and no
            // trailing one.
            if (i < lastIndex)
            {
                builder.Append("\n");
            }
        }
        return builder.ToString();
    }
}
