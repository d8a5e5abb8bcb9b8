/*
 * Hides a web popup as soon as the foreground window becomes one the popup does not own. A
 * background STA thread first brings the popup to the front. Then, every 200 ms, it compares the
 * foreground window with the popup and walks that window's owner chain. A foreign window stops the
 * loop and calls WebPopup.lostFocus. stop only clears the flag, so the thread exits after its
 * current sleep.
 */
using System;
using ToolsCsharp;
using System.Threading;

namespace Controls
{
    internal class PopupSpy
    {
        /// <summary>
        /// Static, so start calls on all spies are serialized by one lock.
        /// </summary>
        private static Object _thisLock = new Object();
        private const int _spyDelay = 200;
        private bool _keepRunning = false;
        private int _hWnd;
        private WebPopup _popup;
        private Thread _spy;

        public PopupSpy(int hWnd, WebPopup popup)
        {
            _hWnd = hWnd;
            _popup = popup;
            Log.logMessage("INOUT", "PopupSpy::PopupSpy: _hWnd[" + _hWnd + "]");
        }
        public void start()
        {
            Log.logMessage("INOUT", "PopupSpy::start");
            lock(_thisLock)
            {
                try
                {
                    // Both the flag and the thread reference must be clear. _spy is never reset,
                    // so a stopped spy cannot be restarted; WebPopup makes a new one after hide
                    // drops its reference.
                    if (!_keepRunning && _spy == null)
                    {
                        _keepRunning = true;
                        _spy = new Thread(new ThreadStart(run));
                        _spy.SetApartmentState(ApartmentState.STA);
                        _spy.Start();
                    }
                }
                catch (Exception e)
                {
                    Log.logException("Cannot start Popup Spy ", e);
                }
            }
        }

        public void stop()
        {
            _keepRunning = false;
        }

        /// <summary>
        /// Thread de surveillace de l'ouverture d'une fenetre par dessus la popup
        /// </summary>
        private void run()
        {
            try
            {
                Log.logMessage("INOUT", "PopupSpy::run");
                bool retour = SystemTools.SetForegroundWindow(_hWnd);
                // The first comparison happens only one delay after the foreground request.
                Thread.Sleep(_spyDelay);
                Log.logMessage("DBG", "PopupSpy::run [" + retour + "]");
                while(_keepRunning)
                {
                    spy();
                    Thread.Sleep(_spyDelay);
                }
                Log.logMessage("INOUT", "PopupSpy::Stopped");
            }
            catch (Exception e)
            {
                Log.logException("Erreur dans run ", e);
            }
        }
        private void spy()
        {
            int foreHWnd = SystemTools.GetForegroundWindow();
            if (foreHWnd != _hWnd)
            {
                Log.logMessage("DBG", "PopupSpy::spy: foreHWnd[" + foreHWnd + "]");
                bool isForeign = true;
                int w = foreHWnd;
                // A window whose owner chain reaches the popup counts as the popup's own. The walk
                // ends when GetWindow returns 0.
                while (w != 0)
                {
                    w = SystemTools.GetWindow(w, SystemTools.GW_OWNER);
                    if (w == _hWnd)
                    {
                        isForeign = false;
                        break;
                    }
                }
                if (isForeign)
                {
                    Log.logMessage("DBG", "PopupSpy::spy: Hide Window");
                    // The flag is cleared before lostFocus so this thread exits after the current
                    // pass. lostFocus then runs on this spy thread, and WebPopup.hide moves to the
                    // toolbar's thread when needed.
                    _keepRunning = false;
                    _popup.lostFocus();
                }
            }
        }

    }
}
