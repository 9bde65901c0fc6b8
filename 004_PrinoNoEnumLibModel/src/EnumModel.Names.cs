using System.Collections.Generic;
using PrinoNo.EnumLib.Model.EnumAttributes;
using PrinoNo.EnumLib.Model.Utils;

namespace PrinoNo.EnumLib.Model {
    public static partial class EnumModel {
        /// <summary>
        /// The names of the enabled container of T; without one, those of a container found in the
        /// scene, else only the fixed entries such as "None".
        /// </summary>
        public static List<string> GetEnumNames<T>() where T : BaseEnumAttribute, new() {
            if (NamesByType.TryGetValue(typeof(T), out List<string> names)) {
                return names;
            }

            BaseEnumContainer<T> container = FindContainer<T>();
            return container != null
                ? EnumNamesUtil.GetEnumNames<T>(container._items)
                : new List<string>(BaseEnumAttribute.GetInstance<T>().Persistent);
        }
    }
}
