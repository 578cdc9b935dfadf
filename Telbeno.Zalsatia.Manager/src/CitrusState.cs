/*
 * Holds process-wide add-in flags and counters in one shared object. Instance returns the single
 * object created when the type is first used, and the private constructor keeps other code from
 * making more. Most members are plain read/write flags, but TempBMNum hands out a fresh number on
 * every read.
 */
using System;
using Minerex.Common.Data;

namespace Telbeno.Zalsatia.Manager
{
    // A class that contains information about the global state of Citrus.  This is a singleton.

    internal class CitrusState
    {
        private static readonly CitrusState _instance = new CitrusState();

        public static CitrusState Instance
        {
            get
            {
                return _instance;
            }
        }

        private bool eventHandlersSet;
        public bool EventHandlersSet
        {
            get { return eventHandlersSet; }
            set { eventHandlersSet = value; }
        }

        private bool F2SeenKeyUp;
        public bool F2Pressed
        {
            get { return F2SeenKeyUp; }
            set { F2SeenKeyUp = value; }
        }

        private bool F3SeenKeyUp;
        public bool F3Pressed
        {
            get { return F3SeenKeyUp; }
            set { F3SeenKeyUp = value; }
        }

        private bool handlersDisabled;
        public bool HandlersDisabled
        {
            get { return handlersDisabled; }
            set { handlersDisabled = value; }
        }

        private CitrusConstants.InstallType installType;
        public CitrusConstants.InstallType InstallType
        {
            get { return installType; }
            set { installType = value; }
        }

        /// <summary>
        /// Counter behind TempBMNum; the constructor seeds it with 1.
        /// </summary>
        private Int64 tempBMNum;
        public Int64 TempBMNum
        {
            get 
            {
                // The counter is incremented before it is returned, so the first read yields 2,
                // the next 3, and so on. Merely reading the property changes state, so each read
                // uses up a number.
                tempBMNum++;
                return tempBMNum;
            }
        }

        private bool toaExists;
        public bool TOAExists
        {
            get { return toaExists; }
            set { toaExists = value; }
        }

        private Int64 undoLevel;
        public Int64 UndoLevel
        {
            get { return undoLevel; }
            set { undoLevel = value; }
        }


        // Ensure that this class cannot be instantiated outside of this class
        private CitrusState()
        {
            tempBMNum = 1;
            undoLevel = 0;
        }
    }
}
