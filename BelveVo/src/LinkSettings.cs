/*
 * Holds link state as public read/write properties over private fields: two id arrays, a selection
 * flag, two file names, four revision counters and a version number. The empty constructor leaves
 * the arrays and strings null, so callers needing non-null values must call Initialise.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace BelveVo
{
	[Serializable()]
	public class LinkSettings
{
        /// <summary>
        /// The properties hand out and accept these arrays by reference, so changing a returned
        /// array's elements changes the stored settings.
        /// </summary>
        int[] mSelectedIds;
        int[] mChangedIds;
        bool mSelectedElems;
        string mCurRevitFile;
        string mCurMSFile;
        /// <summary>
        /// Initialise does not touch these counters, so calling it on a used instance keeps their
        /// old values.
        /// </summary>
        int mMSRevNoImportedtoRvt, mRvtRevNoImportedtoMS, mMSRevNoExported, mRvtRevNoExported;
        int mLinkVerNo;

        public LinkSettings()
        { }

        /// <summary>
        /// Each array gets one element holding 0, not zero elements.
        /// </summary>
        public void Initialise()
        {
            mSelectedIds = new int[1];
            mChangedIds = new int[1];
            mCurRevitFile = "";
            mCurMSFile = "";
            mLinkVerNo = 150201;
        }
        public int[] SelectedIds
        {
            get { return mSelectedIds; }
            set { mSelectedIds = value; }
        }
        public int[] ChangedIds
        {
            get { return mChangedIds; }
            set { mChangedIds = value; }
        }
        public bool SelectedElems
        {
            get { return mSelectedElems; }
            set { mSelectedElems = value; }
        }
        public string CurRevitFile
        {
            get { return mCurRevitFile; }
            set { mCurRevitFile = value; }
        }
        public string CurMSFile
        {
            get { return mCurMSFile; }
            set { mCurMSFile = value; }
        }
        public int MSRevNoImportedtoRvt
        {
            get { return mMSRevNoImportedtoRvt; }
            set { mMSRevNoImportedtoRvt = value; }
        }
        public int RvtRevNoExported
        {
            get { return mRvtRevNoExported; }
            set { mRvtRevNoExported = value; }
        }
        public int MSRevNoExported
        {
            get { return mMSRevNoExported; }
            set { mMSRevNoExported = value; }
        }
        public int RvtRevNoImportedtoMS
        {
            get { return mRvtRevNoImportedtoMS; }
            set { mRvtRevNoImportedtoMS = value; }
        }
        public int LinkVerNo
        {
            get { return mLinkVerNo; }
            set { mLinkVerNo = value; }
        }
    }
}
