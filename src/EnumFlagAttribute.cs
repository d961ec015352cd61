/*
 * Property attribute carrying an optional enum name, null when built without arguments.
 */
using UnityEngine;

public class EnumFlagAttribute : PropertyAttribute {
    public string enumName;

    public EnumFlagAttribute() {
    }

    public EnumFlagAttribute(string name) {
        enumName = name;
    }
}
