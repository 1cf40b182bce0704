/*
 * Declares three states, New, Saved and Sended, whose underlying values follow declaration order:
 * 0, 1, 2.
 */
namespace LormeDor.Plugins.Stickers4Kitchen.Models
{
    public enum ActState
    {
        New,
        Saved,
        Sended
    }
}
