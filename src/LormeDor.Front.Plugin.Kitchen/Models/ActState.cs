namespace LormeDor.Front.Plugin.Kitchen.Models
{
    /// <summary>
    /// New is the zero value, so an unassigned ActState reads as New.
    /// </summary>
    public enum ActState
    {
        /// <summary>
        /// Новый документ.
        /// </summary>
        New,
        /// <summary>
        /// Документ сохранен
        /// </summary>
        Saved,
        /// <summary>
        /// Документ отправлен.
        /// </summary>
        Sended
    }
}
