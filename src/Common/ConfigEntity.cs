/*
 * Holds a set of settings and screen-state values as bindable properties that announce each
 * accepted assignment through OnPropertyChanged. Most string and index setters first compare the
 * new value with the stored one, and they skip both the store and the event when the two match.
 * The other setters store and notify on every assignment. Eleven of the compared properties also
 * set the shared public flag _HGDMIsDirty, so one flag records that any of them changed.
 * ServiceStartTime and BraviViaTimeIndex write through the DateIndex and TimeIndex setters, so
 * those derived indices flag and notify like direct edits.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace IXTATIX.Client.Common
{
    public partial class ConfigEntity : INotifyPropertyChanged
    {

        /// <summary>
        /// Starts true from the constructor, while every other bool here starts false. The setter
        /// stores and raises on every assignment, even when the value is unchanged.
        /// </summary>
        private bool _GrdMainEnable;

        public bool GrdMainEnable
        {
            get { return _GrdMainEnable; }
            set
            {
                _GrdMainEnable = value;
                this.OnPropertyChanged("GrdMainEnable");
            }
        }

        private bool _WaitImg;
        /// <summary>
        /// Has no comparison, so setting true twice in a row raises "WaitImg" twice. It never
        /// touches _HGDMIsDirty.
        /// </summary>
        public bool WaitImg
        {
            get { return _WaitImg; }
            set
            {       
                _WaitImg = value;
                this.OnPropertyChanged("WaitImg");
            }
        }
      
        /// <summary>
        /// This is the only string field the constructor leaves null. So the first assignment of
        /// any string, even an empty one, counts as a change: "".Equals(null) is false, which sets
        /// the flag and raises "HGDM".
        /// </summary>
        private string _HGDM;

        public string HGDM
        {
            get { return _HGDM; }
            set
            {
                // string.Equals is ordinal and case-sensitive, so changing "a1" to "A1" counts as
                // a change. Assigning the stored text again does nothing at all.
                if (value.ToString().Equals(_HGDM) == false)
                {
                    // The flag is set before the event is raised, so a PropertyChanged handler
                    // already sees _HGDMIsDirty as true.
                    _HGDMIsDirty = true;
                    _HGDM = value;
                    this.OnPropertyChanged("HGDM");
                }
            }
        }
        /// <summary>
        /// A single change marker shared by HGDM, KakPWD, AutoDown, DateIndex, TimeIndex,
        /// DaysIndex, Code, CName, Phone, QYLX and Key. These setters only ever set it to true, and
        /// only when the value really differs, so detecting later edits requires resetting it to
        /// false from outside them.
        /// </summary>
        public bool _HGDMIsDirty = false;
    
        private string _KakPWD;

        public string KakPWD
        {
            get { return _KakPWD; }
            set
            {
                if (value.ToString().Equals(_KakPWD) == false)
                {
                    // This sets the shared HGDM flag rather than a flag of its own, so a change
                    // here can't be told apart from a change to HGDM or to any other flagged
                    // property.
                    _HGDMIsDirty = true;
                    _KakPWD = value;
                    this.OnPropertyChanged("KakPWD");
                }
            }
        }
        private bool _AutoDown;

        public bool AutoDown
        {
            get { return _AutoDown; }
            set
            {
                // The comparison works directly on the bool, so assigning the current value leaves
                // both the flag and the event untouched.
                if (value.Equals(_AutoDown)==false)
                { 
                    _HGDMIsDirty = true;
                    _AutoDown = value;
                    this.OnPropertyChanged("AutoDown");
                }
            }
        }    
        private int _DateIndex;

        public int DateIndex
        {
            get { return _DateIndex; }
            set { 
                // Also reached from the ServiceStartTime setter. Because the int comparison is
                // exact, assigning 8 while 8 is stored neither marks the flag nor raises
                // "DateIndex".
                if (value.Equals(_DateIndex) == false)
                {
                    _HGDMIsDirty = true;
                    _DateIndex = value;
                    this.OnPropertyChanged("DateIndex");
                }
            }
        }
        private int _TimeIndex;

        public int TimeIndex
        {
            get { return _TimeIndex; }
            set {  
                // Also reached from BraviViaTimeIndex. That setter's own event always fires, while
                // this one fires only when the derived index differs. Setting BraviViaTimeIndex to
                // 3 twice raises "TimeIndex" once and "BraviViaTimeIndex" twice.
                if (value.Equals(_TimeIndex) == false)
                {
                    _HGDMIsDirty = true;
                    _TimeIndex = value;
                    this.OnPropertyChanged("TimeIndex");
                }
            }
        }
        private int _DaysIndex;

        public int DaysIndex
        {
            get { return _DaysIndex; }
            set { 
                // Set only directly, with the same exact int comparison; an unchanged index raises
                // nothing.
                if (value.Equals(_DaysIndex) == false)
                {
                    _HGDMIsDirty = true;
                    _DaysIndex = value;
                    this.OnPropertyChanged("DaysIndex");
                }
            }
        }
        private string _Code;

        public string Code
        {
            get { return _Code; }
            set { 
                if (value.ToString().Equals(_Code) == false)
                {
                    _HGDMIsDirty = true;
                    _Code = value;
                    this.OnPropertyChanged("Code");
                }
            }
        }
        private string _CName;

        public string CName
        {
            get { return _CName; }
            set { 
                if (value.ToString().Equals(_CName) == false)
                {
                    _HGDMIsDirty = true;
                    _CName = value;
                    this.OnPropertyChanged("CName");
                }
            }
        } 
        private string _Phone;

        public string Phone
        {
            get { return _Phone; }
            set {
                if (value.ToString().Equals(_Phone) == false)
                {
                    _HGDMIsDirty = true;
                    _Phone = value;
                    this.OnPropertyChanged("Phone");
                }
            }
        }       
        private string _QYLX;

        public string QYLX
        {
            get { return _QYLX; }
            set { 
                if (value.ToString().Equals(_QYLX) == false)
                {
                    _HGDMIsDirty = true;
                    _QYLX = value;
                    this.OnPropertyChanged("QYLX");
                }
            }
        }
        private string _Key;

        public string Key
        {
            get { return _Key; }
            set { 
                if (value.ToString().Equals(_Key) == false)
                {
                    _HGDMIsDirty = true;
                    _Key = value;
                    this.OnPropertyChanged("Key");
                }
            }
        }
        private string _Khjlh;

        public string Khjlh
        {
            get { return _Khjlh; }
            set {
                // Khjlh, SwCode, UserGuid, QyId, NsrdjNo, SkpPWD, Zhfwptmm, Mail, Sbym and EndDate
                // all compare and notify like the flagged setters. They leave _HGDMIsDirty alone,
                // so editing only these fields records no change in the shared flag.
                if (value.ToString().Equals(_Khjlh) == false)
                {
                    _Khjlh = value;            
                    this.OnPropertyChanged("Khjlh");   
                }
            }
        }
        private string _SwCode;

        public string SwCode
        {
            get { return _SwCode; }
            set {
                if (value.ToString().Equals(_SwCode) == false)
                {
                    _SwCode = value;
                    this.OnPropertyChanged("SwCode");
                }
            }
        }

        private string _UserGuid;
        public string UserGuid
        {
            get { return _UserGuid; }
            set
            {
                if (value.ToString().Equals(_UserGuid) == false)
                {
                    _UserGuid = value;
                    this.OnPropertyChanged("UserGuid");
                }
            }
        }
        private string _QyId;

        public string QyId
        {
            get { return _QyId; }
            set { 
                if (value.ToString().Equals(_QyId) == false)
                {
                    _QyId = value;
                    this.OnPropertyChanged("QyId");
                }
            }
        }
        private string _NsrdjNo;

        public string NsrdjNo
        {
            get { return _NsrdjNo; }
            set {
                if (value.ToString().Equals(_NsrdjNo) == false)
                {
                    _NsrdjNo = value;
                    this.OnPropertyChanged("NsrdjNo");
                }
            }
        }
        private string _SkpPWD;

        public string SkpPWD
        {
            get { return _SkpPWD; }
            set {
                // Unlike KakPWD, a change here does not mark _HGDMIsDirty.
                if (value.ToString().Equals(_SkpPWD) == false)
                { 
                    _SkpPWD = value;
                    this.OnPropertyChanged("SkpPWD");
                }
            }
        }
        private string _Zhfwptmm;

        public string Zhfwptmm
        {
            get { return _Zhfwptmm; }
            set {
                if (value.ToString().Equals(_Zhfwptmm) == false)
                {
                    _Zhfwptmm = value;
                    this.OnPropertyChanged("Zhfwptmm");
                }
            }
        }
        private string _Mail;

        public string Mail
        {
            get { return _Mail; }
            set {
                if (value.ToString().Equals(_Mail) == false)
                {
                    _Mail = value;
                    this.OnPropertyChanged("Mail");
                }
            }
        }

        private int _HlRule;
        public int HlRule
        {
            get { return _HlRule; }
            set { 
                if (value.ToString().Equals(_HlRule) == false)
                {
                    _HlRule = value;
                    this.OnPropertyChanged("HlRule");
                }
            }
        }          
        private int _ServiceStartTime;

        /// <summary>
        /// Also drives the date selection: DateIndex becomes value + 7 (ServiceStartTime 1 gives
        /// DateIndex 8). This runs through the DateIndex setter, so a DateIndex that changes sets
        /// _HGDMIsDirty and raises "DateIndex" before "ServiceStartTime" is raised.
        /// </summary>
        public int ServiceStartTime
        {
            get { return _ServiceStartTime; }
            set { 
                if (value.ToString().Equals(_ServiceStartTime) == false)
                {
                    _ServiceStartTime = value;
                    DateIndex = value + 7;
                    this.OnPropertyChanged("ServiceStartTime");
                }
            }
        }

        private int _InvType;
        public int InvType
        {
            get { return _InvType; }
            set { 
                // There is no comparison, so every assignment raises "InvType", even one that
                // repeats the current value, and the shared flag is never set.
                _InvType = value;
                this.OnPropertyChanged("InvType");
            }
        }

        /// <summary>
        /// The three notify flags are independent booleans. Nothing here makes them exclusive, so
        /// setting one leaves the others as they were.
        /// </summary>
        private bool _NotyfyType1;
        public bool NotyfyType1
        {
            get { return _NotyfyType1; }
            set {
                _NotyfyType1 = value;
                this.OnPropertyChanged("NotyfyType1");
            }
        }

        private bool _NotyfyType2;
        public bool NotyfyType2
        {
            get { return _NotyfyType2; }
            set {
                _NotyfyType2 = value;
                this.OnPropertyChanged("NotyfyType2");
            }
        }

        private bool _NotyfyType3;
        public bool NotyfyType3
        {
            get { return _NotyfyType3; }
            set {
                _NotyfyType3 = value;
                this.OnPropertyChanged("NotyfyType3");
            }
        }

        private string _Sbym;
        public string Sbym
        {
            get { return _Sbym; }
            set {
                if (value.ToString().Equals(_Sbym) == false)
                { 
                    _Sbym = value;
                    this.OnPropertyChanged("Sbym");
                }
            }
        }
          

        private bool _IsInit;

        public bool IsInit
        {
            get { return _IsInit; }
            set 
            {
                // This is a plain store-and-notify. Toggling it does not mark _HGDMIsDirty.
                _IsInit = value;
                this.OnPropertyChanged("IsInit");
            }
        }
        private string _EndDate;

        public string EndDate
        {
            get { return _EndDate; }
            set {
                if (value.ToString().Equals(_EndDate) == false)
                {
                    _EndDate = value;
                    this.OnPropertyChanged("EndDate");
                }
            }
        }

        private int _SomeDays;

        public int SomeDays
        {
            get { return _SomeDays; }
            // The value is stored as given, with no range check, so zero or negative counts are
            // accepted and announced.
            set { _SomeDays = value;
            this.OnPropertyChanged("SomeDays");
            }
        }

        private int _BraviViaTimeIndex;
        /// <summary>
        /// Also drives the time selection: TimeIndex becomes value + 1 (BraviViaTimeIndex 3 gives
        /// TimeIndex 4). Going through the TimeIndex setter marks the settings unsaved and raises
        /// "TimeIndex" before "BraviViaTimeIndex".
        /// </summary>
        public int BraviViaTimeIndex
        {
            get { return _BraviViaTimeIndex; }
            set { 
                // There is no comparison guard here, so the derived TimeIndex write runs on every
                // assignment, and only the TimeIndex setter filters out repeats.
                _BraviViaTimeIndex = value;
                // The field is already updated here, so a handler of the TimeIndex event that
                // reads BraviViaTimeIndex sees the new value.
                TimeIndex = value+1;
                this.OnPropertyChanged("BraviViaTimeIndex");
            }
        }

        private string _UserName;

        public string UserName
        {
            get { return _UserName; }
            set {
                // Unlike the compared string setters, this one makes no ToString call and no
                // comparison. A null value is simply stored, and the event fires on every
                // assignment.
                _UserName = value;
                this.OnPropertyChanged("UserName");
            }
        }

        private string _LastDlbgdYm;

        public string LastDlbgdYm
        {
            get { return _LastDlbgdYm; }
            set {
                // This is a store-and-notify with no comparison, so repeated values still raise
                // "LastDlbgdYm", and it does not affect _HGDMIsDirty.
                _LastDlbgdYm = value;
                this.OnPropertyChanged("LastDlbgdYm");
            }
        }

        private bool _Xthxsb;
        public bool Xthxsb
        {
            get { return _Xthxsb; }
            set 
            {
                _Xthxsb = value;
                this.OnPropertyChanged("Xthxsb");
            } 
        }  

        /// <summary>
        /// Replacing the whole collection raises "ComboBoxData_Date" so that bindings switch to the
        /// new instance. Adding or removing items in the existing collection is announced by the
        /// collection's own CollectionChanged event, not by this class's PropertyChanged.
        /// </summary>
        private ObservableCollection<ComboBoxData> _ComboBoxData_Date;
        public ObservableCollection<ComboBoxData> ComboBoxData_Date
        {
            get { return _ComboBoxData_Date; }
            set
            {
                _ComboBoxData_Date = value;
                this.OnPropertyChanged("ComboBoxData_Date");
            }
        }

        private ObservableCollection<ComboBoxData> _ComboBoxData_Time;
        public ObservableCollection<ComboBoxData> ComboBoxData_Time
        {
            get { return _ComboBoxData_Time; }
            set
            {
                _ComboBoxData_Time = value;
                this.OnPropertyChanged("ComboBoxData_Time");
            }
        }

        private ObservableCollection<ComboBoxData> _ComboBoxData_Days;
        public ObservableCollection<ComboBoxData> ComboBoxData_Days
        {
            get { return _ComboBoxData_Days; }
            set
            {
                _ComboBoxData_Days = value;
                this.OnPropertyChanged("ComboBoxData_Days");
            }
        }


        /// <summary>
        /// The event is null until a handler subscribes. No handler can exist during construction,
        /// and the constructor writes fields directly anyway.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The null check lets setters run with no subscribers. Handlers run synchronously on
            // the calling thread, so a setter returns only after all of them finish. A handler
            // that throws propagates out of the setter after the field has already been stored.
            if (this.PropertyChanged != null)
            {
                // The name must match a property name exactly for bound views to refresh. Each
                // setter passes its own name as a literal string, so renaming a property means
                // updating its literal too.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ConfigEntity()
        {
            // The constructor writes fields rather than properties, so starting values go in
            // without raising events or marking _HGDMIsDirty, and a new entity starts unflagged.
            // With these empty starting strings, assigning "" to Phone on a fresh entity is no
            // change: "".Equals("") is true, so nothing fires.
            _SwCode = string.Empty;           
            _Mail = string.Empty;
            _QYLX= string.Empty;
            _Sbym= string.Empty;
            _Key = string.Empty;
            _NsrdjNo= string.Empty;
            _UserGuid= string.Empty;
            _QyId= string.Empty;
            _SkpPWD= string.Empty;
            _Khjlh= string.Empty;
            _KakPWD= string.Empty;
            _Zhfwptmm= string.Empty;
            _CName= string.Empty;
            _Phone= string.Empty;
            _Code= string.Empty;
            _UserName      = string.Empty;
            _EndDate      = string.Empty;
            _LastDlbgdYm       = string.Empty;
            // Each collection is created empty, so a bound list has an instance to show from the
            // start rather than null.
            _ComboBoxData_Date = new ObservableCollection<ComboBoxData>();
            _ComboBoxData_Time = new ObservableCollection<ComboBoxData>();
            _ComboBoxData_Days  = new ObservableCollection<ComboBoxData>();
            // This is the only bool given a non-default start. AutoDown, WaitImg, IsInit, Xthxsb
            // and the notify flags begin false, and all int fields, including the three indices,
            // begin at 0.
            _GrdMainEnable=true;
        }

    }
}   
