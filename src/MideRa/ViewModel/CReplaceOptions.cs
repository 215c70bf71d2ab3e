/*
 * Answers the engine's per-file replace question by showing a modal Replace/Leave dialog over the
 * main window. It returns 1 to replace and 0 to keep, and it remembers an all-files choice for the
 * rest of this object's life. Params is a plain holder of file and folder counts and two sizes.
 */
using MideRa.View;
using DTEngine;
using EngineLib;
using System;
using System.Windows;

namespace MideRa.ViewModel
{
    class CReplaceOptions : IReplaceItemEvents
    {
        AddResult action;
        protected IntPtr m_wnd;
        
		public CReplaceOptions()
        {
            m_wnd = IntPtr.Zero;
            action = AddResult.NotDefined;
		}

		public int NeedReplaceFile(string bsFileName)
		{
			// Only an earlier Leave All or Replace All skips the dialog. A single Leave or
			// Replace still asks next time.
			if (action == AddResult.LeaveAll)
				return 0;
			if (action == AddResult.ReplaceAll)
				return 1;
			string bsText;
			string sSrcString;
			sSrcString = Localization.GetString(530);
			// The name is wrapped in quotes, and the localized %s placeholder is turned into {0}
			// for string.Format.
			bsFileName = "'" + bsFileName + "'";
			bsText = string.Format(sSrcString.Replace("%s", "{0}"), bsFileName);

            ReplaceLeaveModal rlModal = new ReplaceLeaveModal();
            rlModal.SetText(bsText);
            rlModal.Owner = App.m_MainWnd;
            rlModal.ShowDialog();
                                   
			action = rlModal.Result();
			switch (action)
			{
				case AddResult.Replace:
				case AddResult.ReplaceAll:
					return 1;
				// Closing the dialog without a choice counts as keeping the file, and any result
				// not listed here counts as replacing it.
				case AddResult.NotDefined:
                case AddResult.Leave:
                case AddResult.LeaveAll:
					return 0;
				default:
                    return 1;
            }
		}

		/// <summary>
		/// Hands back m_wnd, which the constructor sets to the zero handle.
		/// </summary>
		public void GetHWND(out IntPtr phWnd)
		{
			phWnd = m_wnd;
		}

		public void SetHWND(IntPtr hWnd)
		{
		}
    }

    class Params
    {
        public UInt32 FilesCount;
        public UInt32 FoldersCount;
        public Int64 Size;
        public Int64 ImpSize;
    }

}
