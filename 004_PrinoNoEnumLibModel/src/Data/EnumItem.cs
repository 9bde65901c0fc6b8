/*
 * Serializable entry pairing a name with how many enum values it produces.
 */
using System;

namespace PrinoNo.EnumLib.Model.Data {
    [Serializable]
    public class EnumItem {
        public string _name;
        public int _count = 1;
    }
}
