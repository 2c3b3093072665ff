/*
 * Holds the connection and Excel output settings shared between windows, and raises
 * PropertyChanged so bound controls follow changes. Most setters store the value and notify under
 * the property's name; OutputFile and ForceDataDocument store without notifying. NeedTimeStamp
 * also copies its value to MelvaDor.NeedTimeStamp. The constructor sets defaults of sheet
 * "Sheet1", start cell "A1", scrolling and close-on-exit on, time stamps off, and an empty
 * TextDocument.
 */
using System.ComponentModel;
using ICSharpCode.AvalonEdit.Document;
using System;
using LandeTra;
namespace TCDWedge
{
    #region XLSManager
    /// <summary>
    /// Class for Excel data manage
    /// </summary>
    public class XLSSetupData:INotifyPropertyChanged    
    {
        #region Data members
        private string sFileName;
        private string sOutputFile;
        private string sConnectType;
        private string sStartCell;
        private string sSheetName;
        private Boolean bNeedTimeStamp;
        private Boolean bScrollToContent;
        private Boolean bCloseOnExit;
        private Boolean bIsNewFile;

        /// <summary>
        /// Backs ConnectMode and holds the search mode's name as text.
        /// </summary>
        private  string sSearchMode;
        private string sLanguage;
        private string sConnectPort;
        private Boolean bSearchCompleted;
        private TextDocument tDocument;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers nothing happens. The name passed must match the property's name, or
        /// bindings on that property won't refresh.
        /// </summary>
        private void onPropertyChanged(string fieldName)
        {
            if (PropertyChanged != null) 
            {
                PropertyChanged(this, new PropertyChangedEventArgs(fieldName));
            }
        }
        #endregion
        #region Construction
        public XLSSetupData()
        {
            SheetName = "Sheet1";
            StartCell = "A1";

            // Set through the property, so MelvaDor.NeedTimeStamp also receives false when an
            // instance is created.
            NeedTimeStamp   = false;
            ScrollToContent = true;
            CloseOnExit     = true;
            IsNewFile = false;
            this.tDocument = new TextDocument();
        }
        #endregion
        #region Public Callable Functions and properties

        public string FileName
        {
            get { return sFileName; }
            set
            {
                sFileName = value;
                onPropertyChanged("FileName");
            }
        }
        /// <summary>
        /// Raises no PropertyChanged; DataSetup sets FileName together with it, and that setter
        /// notifies.
        /// </summary>
        public string OutputFile
        {
            get { return sOutputFile; }
            set 
            { 
                sOutputFile = value;
            }
        }



        public string ConnectType 
        {
            get { return sConnectType; }
            set 
            {
                sConnectType = value;
                onPropertyChanged("ConnectType");
            }
        }
        public string StartCell
        {
            get { return sStartCell; }
            set 
            {
                sStartCell = value;
                onPropertyChanged("StartCell");
            }
        }
        public string SheetName
        {
            get { return sSheetName; }
            set 
            {
                sSheetName = value;
                onPropertyChanged("SheetName");
            }
        }

        public Boolean NeedTimeStamp
        {
            get { return bNeedTimeStamp; }
            set 
            {
                bNeedTimeStamp = value;
                // The value also goes to MelvaDor.NeedTimeStamp, so whichever instance sets it
                // last decides what MelvaDor holds.
                MelvaDor.NeedTimeStamp = value;               
                onPropertyChanged("NeedTimeStamp");
            }
        }
        public Boolean ScrollToContent
        {
            get { return bScrollToContent; }
            set 
            {
                bScrollToContent = value;
                onPropertyChanged("ScrollToContent");
            }
        }
        public Boolean CloseOnExit
        {
            get { return bCloseOnExit; }
            set 
            {
                bCloseOnExit = value;
                onPropertyChanged("CloseOnExit");
            }
        }
        public Boolean IsNewFile
        {
            get { return bIsNewFile; }
            set 
            {
                bIsNewFile = value;
                onPropertyChanged("IsNewFile");
            }
        }
        /// <summary>
        /// Replacing the document raises no notification, so bindings to the old document are not
        /// refreshed.
        /// </summary>
        public TextDocument ForceDataDocument 
        {
            get 
            {
                return this.tDocument;
            }
            set
            {
                this.tDocument = value;
            }
        }
      
        /// <summary>
        /// CommunicationSetup sets this to false when a search starts and to true when the worker
        /// completes.
        /// </summary>
        public Boolean SearchCompleted
        {
            get { return bSearchCompleted; }
             set
             { 
                bSearchCompleted = value;
                onPropertyChanged("SearchCompleted");
            }
        }

        /// <summary>
        /// Holds the mode's name; CommunicationSetup parses the same text into a SearchMode value.
        /// </summary>
        public string ConnectMode 
        { 
            get { return sSearchMode;  }
            set 
            { 
                sSearchMode = value;
                onPropertyChanged("ConnectMode");
            }
        }
        public CommunicationType CommType 
        {
            get { return eCommType; }
            set 
            {
                eCommType = value;
                onPropertyChanged("CommType");
            }
        }
        /// <summary>
        /// The field initializer runs before the constructor body, so CommType starts as USBOrCom.
        /// CommunicationSetup keeps the chosen type in ConnectType and
        /// TCDWedgeUtility.eCommunicationType, not here.
        /// </summary>
        private CommunicationType eCommType = CommunicationType.USBOrCom;
        public string Language 
        {
            get { return sLanguage; }
            set 
            {
                sLanguage = value;
                onPropertyChanged("Language");
            }
        }

        /// <summary>
        /// Holds a device name or port name; in automatic mode CommunicationSetup sets it to the
        /// first device listed.
        /// </summary>
        public string ConnectPort
        {
            get { return sConnectPort; }
            set 
            {
                sConnectPort = value;
                onPropertyChanged("ConnectPort");
            }
        }
        #endregion
    }
    #endregion
}
