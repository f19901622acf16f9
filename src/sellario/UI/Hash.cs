/*
 * Declares an empty internal generic class with key and value type parameters.
 */
namespace sellario.UI
{
    internal class Hash<TKey, TValue>
    {
    }
}
