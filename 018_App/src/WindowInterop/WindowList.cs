using System;
using System.Collections;

namespace WindowInterop
{
	///<summary> List of the found windows.</summary>
	public class WindowList : System.Collections.ReadOnlyCollectionBase
	{
        /// <summary>
        /// Duplicate handles are not checked and each one is added again.
        /// </summary>
        public void AddWindow(IntPtr hWnd)
		{
			WindowHandle handle=new WindowHandle(hWnd);
			// and add it into list
			InnerList.Add(handle); 
		}

        public WindowHandle this[int index]
		{
			get
			{
				return (WindowHandle)InnerList[index];
			}
		}
		
	}
}
