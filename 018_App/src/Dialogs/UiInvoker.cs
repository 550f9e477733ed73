using System;
using System.Drawing;
using IUpdateControl = Dialogs.IDrawingHost;

namespace Dialogs
{
    /// <summary>
    /// Расширение для контролов для безопасного изменения в параллельном потоке.
    /// </summary>
    public class UiInvoker : IUpdateControl
    {
        /// <summary>
        /// Обновление UI для Action.
        /// </summary>
        public static IUpdateControl Instance { get; private set; }

        /// <summary>
        /// Смена потока.
        /// </summary>
        private Func<bool> _invokeRequired;

        /// <summary>
        /// Создание данных.
        /// </summary>
        private Func<Graphics> _createGraphics;

        /// <summary>
        /// Запуск асинхронности.
        /// </summary>
        private BeginInvokeHandler _beginInvokeDelegate;

        /// <summary>
        /// Синхронный запуск метода.
        /// </summary>
        private InvokeHandler _invokeDelegate;

        /// <summary>
        /// Установить пользовательский контрол для смены потоков.
        /// </summary>
        public static void SetInstance(IUpdateControl invoker)
        {
            // Instance may be any IUpdateControl, not only a UiInvoker, and stays null until this
            // is called.
            Instance = invoker;
        }

        /// <summary>
        /// Запуск асинхронности.
        /// </summary>
        public IAsyncResult BeginInvoke(Delegate method, params object[] args)
        {
            // Without a handler nothing is queued and callers get null, not an IAsyncResult.
            if (_beginInvokeDelegate == null) return null;
            return _beginInvokeDelegate(method, args);
        }

        /// <summary>
        /// Создать объект Graphics.
        /// </summary>
        public Graphics CreateGraphics()
        {
            // Callers must handle a null Graphics when no factory was given.
            if (_createGraphics == null) return null;
            return _createGraphics();
        }

        /// <summary>
        /// Требуется ли смена потока.
        /// </summary>
        public bool InvokeRequired
        {
            get
            {
                // Without a delegate the current thread counts as the UI thread, so callers run
                // the work directly.
                if (_invokeRequired == null) return false;
                return _invokeRequired();
            }
        }

        // The interface's name for InvokeRequired.
        bool IDrawingHost.IsInvoking => InvokeRequired;

        /// <summary>
        /// Синхронный запуск метода.
        /// </summary>
        public object Invoke(Delegate method, params object[] args)
        {
            // A missing delegate returns the boxed value false, not the method's own result.
            if (_invokeDelegate == null) return false;
            return _invokeDelegate(method, args);
        }

        /// <summary>
        /// Делегат для запуска асинхронности.
        /// </summary>
        public delegate IAsyncResult BeginInvokeHandler(Delegate method, params object[] args);

        /// <summary>
        /// Делегат для синхронного запуска метода.
        /// </summary>
        public delegate object InvokeHandler(Delegate method, params object[] args);

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        public UiInvoker(Func<bool> invokeRequired, BeginInvokeHandler beginInvoke, InvokeHandler invoke, Func<Graphics> createGraphics)
        {
            _invokeRequired = invokeRequired;
            _beginInvokeDelegate = beginInvoke;
            _createGraphics = createGraphics;
            _invokeDelegate = invoke;
        }
    }
}
