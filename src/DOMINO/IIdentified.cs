/*
 * Contract for objects that carry a settable integer IdInArray and a Clear method that resets
 * them.
 */
namespace DOMINO
{
    public interface IIdentified
    {
        int IdInArray { get; set; }

        void Clear();
    }
}
