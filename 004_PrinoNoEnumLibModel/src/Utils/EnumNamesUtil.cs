/*
 * Expands container items into one flat name list that follows the attribute's persistent names.
 */
using System.Collections.Generic;
using PrinoNo.EnumLib.Model.Data;
using PrinoNo.EnumLib.Model.EnumAttributes;

namespace PrinoNo.EnumLib.Model.Utils {
    public static class EnumNamesUtil {
        public static List<string> GetEnumNames<T>(IEnumerable<EnumItem> items) where T : BaseEnumAttribute, new() {
            // Copying Persistent keeps the added item names out of the shared attribute's own
            // list.
            List<string> result = new List<string>(BaseEnumAttribute.GetInstance<T>().Persistent);
            foreach (var item in items) {
                for (int i = 0; i < item._count; i++) {
                    result.Add(GetCustomName(item, i));
                }
            }

            return result;
        }

        private static string GetCustomName(EnumItem item, int index) {
            // A count of 1 keeps the bare name; otherwise each copy gets its index, so Enemy with
            // count 3 yields Enemy_0, Enemy_1 and Enemy_2, while a count of 0 adds nothing.
            return item._count == 1 ? item._name : $"{item._name}_{index}";
        }
    }
}
