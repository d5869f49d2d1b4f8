/*
 * Wraps TouchScreenKeyboard behind one shared instance with three callbacks. OpenKeyboard stores
 * the callbacks on the instance set in Awake and opens an empty keyboard. Update then polls the
 * keyboard each frame and reports text changes while it is open. Once it closes, Update calls the
 * cancel or submit callback, and Clear drops the keyboard and every callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.core.log;

namespace com.syvefen.fra.utils
{
    public class MobileKeyboardController : MonoBehaviour
    {
        static MobileKeyboardController _instance;
        TouchScreenKeyboard _mobileKeyboard;

        System.Action<string> _onChange = null;
        System.Action<string> _onSubmit = null;
        System.Action<string> _onCancel = null;
        string _wipString = string.Empty;

        public void Awake() 
        {
            // A second controller only logs an error and then becomes the instance that
            // OpenKeyboard uses.
            if (_instance != null)
            {
                Loggers.System.Error("Error! Already have a mobile keyboard controller instance");
            }

            _instance = this;
        }

        public void Update()
        {
            if (_mobileKeyboard != null)
            {
                if (_mobileKeyboard.active)
                {
                    // _wipString is only updated here, so with no onChange callback, onCancel
                    // later receives an empty string.
                    if (_onChange != null && _wipString != _mobileKeyboard.text)
                    {
                        _wipString = _mobileKeyboard.text;
                        _onChange(_wipString);
                    }
                }
                else
                {
                    // A keyboard that is inactive but neither canceled nor done keeps being polled
                    // each frame.
                    if(_mobileKeyboard.wasCanceled)
                    {
                        if (_onCancel != null)
                        {
                            _onCancel(_wipString);
                        }
                        Clear();
                    }
                    else if (_mobileKeyboard.done)
                    {
                        if (_onSubmit != null)
                        {
                            // Submit passes the keyboard's final text, not the last reported
                            // change.
                            _onSubmit(_mobileKeyboard.text);
                        }

                        Clear();
                    }
                }
            }
        }

        public void Clear()
        {
            // The keyboard is only deactivated while it is still on screen, but the callbacks are
            // dropped in every case.
            if (TouchScreenKeyboard.visible)
            {
                if (_mobileKeyboard != null)
                {
                    _mobileKeyboard.active = false;
                }
            }
            _mobileKeyboard = null;
            _wipString = string.Empty;
            _onChange = null;
            _onSubmit = null;
            _onCancel = null;
        }

        public static MobileKeyboardController Instance()
        {
            return _instance;
        }

        public static void OpenKeyboard(System.Action<string> onChange, System.Action<string> onSubmit, System.Action<string> onCancel)
        {
            MobileKeyboardController instance = _instance;

            if (instance == null)
            {
                Loggers.System.Error("Error! No mobile keyboard controller instance");
                return;
            }

            // Opening again replaces the previous callbacks without calling the old cancel
            // callback.
            instance._onChange = onChange;
            instance._onSubmit = onSubmit;
            instance._onCancel = onCancel;
            instance._mobileKeyboard = TouchScreenKeyboard.Open(string.Empty);
        }
    }
}
