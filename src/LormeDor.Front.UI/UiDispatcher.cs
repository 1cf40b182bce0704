using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace LormeDor.Front.UI
{
    /// <summary>
    /// Запуск окон плагина в отдельном STA-потоке
    /// </summary>
    public static class UiDispatcher
    {
        /// <summary>
        /// Выполняет действие в STA-потоке и возвращается, когда оно завершено
        /// </summary>
        public static void DispatcherCallback(Action action)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }
    }
}
