/*
 * Abstract MonoBehaviour base with no members of its own.
 */
using UnityEngine;

namespace SelviVio.Core.Entities
{
    public abstract class BaseEntity : MonoBehaviour
    {
    }
}
