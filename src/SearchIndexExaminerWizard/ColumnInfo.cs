/*
 * Builds the fixed, ordered list of search index property columns that are read from the index,
 * and decides which of them go to simple output and which to summary output. Three parallel lists
 * hold, at one shared position per registered column, its name, whether it is a simple column and
 * whether it belongs to the summary. The header list is handed to the index as its column set, so
 * each row read back is in the same order. The getters use that shared position to pick values out
 * of a row. The constructor flag fixes how many columns are registered.
 */
using System;
using System.Collections;

namespace Belverex.SearchIndexExaminerWizard
{
    /// <summary>
    /// Only the constructor adds to the lists and every later member only reads them, so the column
    /// layout is fixed once an instance exists.
    /// </summary>
    class ColumnInfo
    {
        /// <summary>
        /// Column names in registration order; position i here matches position i in columnsPos, in
        /// summaryPos and in every data row.
        /// </summary>
        ArrayList headers = new ArrayList();
        /// <summary>
        /// Copy of the constructor argument; when false, AddColumn drops every column registered
        /// with isColumn false.
        /// </summary>
        bool summary;
        /// <summary>
        /// Boxed bools, one per header: true marks a column that goes into the simple (CSV) row
        /// data.
        /// </summary>
        ArrayList columnsPos = new ArrayList();
        /// <summary>
        /// Boxed bools, one per header: true marks a column that goes into the summary row data.
        /// Every call in the constructor passes true here, so every registered column is a summary
        /// column.
        /// </summary>
        ArrayList summaryPos = new ArrayList();
        /// <summary>
        /// Names registered with isColumn false while summaries are extracted; only isSummary reads
        /// it, as a membership test, and the stored value is always true.
        /// </summary>
        Hashtable summarySet = new Hashtable();

        /// <summary>
        /// With extractSummary false only the 14 entries passed isColumn true are kept (DocID,
        /// System_Author and the twelve from System_DateCreated to System_Size), so headers has 14
        /// entries; with it true all 159 entries are kept, in the order listed.
        /// </summary>
        public ColumnInfo(bool extractSummary)
        {
            // Must be set before the AddColumn calls, because each call reads it to decide whether
            // to keep a column registered with isColumn false.
            summary = extractSummary;

            // DocID is registered first, so it is at index 0 of every row; getRowId depends on
            // this position.
            AddColumn("DocID",  true,  true);
            // Entries passed isColumn false, like this one, are kept only when summaries are
            // extracted, and they are then also recorded in summarySet.
            AddColumn("System_ApplicationName",  false,  true);
            AddColumn("System_Author",  true,  true);
            AddColumn("System_Calendar_Duration",  false,  true);
            AddColumn("System_Calendar_Location",  false,  true);
            AddColumn("System_Calendar_OptionalAttendeeAddresses",  false,  true);
            AddColumn("System_Calendar_OptionalAttendeeNames",  false,  true);
            AddColumn("System_Calendar_OrganizerAddress",  false,  true);
            AddColumn("System_Calendar_OrganizerName",  false,  true);
            AddColumn("System_Calendar_ReminderTime",  false,  true);
            AddColumn("System_Calendar_RequiredAttendeeAddresses",  false,  true);
            AddColumn("System_Calendar_RequiredAttendeeNames",  false,  true);
            AddColumn("System_Calendar_Resources",  false,  true);
            AddColumn("System_Category",  false,  true);
            AddColumn("System_Comment",  false,  true);
            AddColumn("System_Company",  false,  true);
            AddColumn("System_Contact_Anniversary",  false,  true);
            AddColumn("System_Contact_AssistantName",  false,  true);
            AddColumn("System_Contact_AssistantTelephone",  false,  true);
            AddColumn("System_Contact_Birthday",  false,  true);
            AddColumn("System_Contact_BusinessAddress",  false,  true);
            AddColumn("System_Contact_BusinessAddressCity",  false,  true);
            AddColumn("System_Contact_BusinessAddressCountry",  false,  true);
            AddColumn("System_Contact_BusinessAddressPostalCode",  false,  true);
            AddColumn("System_Contact_BusinessAddressPostOfficeBox",  false,  true);
            AddColumn("System_Contact_BusinessAddressState",  false,  true);
            AddColumn("System_Contact_BusinessAddressStreet",  false,  true);
            AddColumn("System_Contact_BusinessFaxNumber",  false,  true);
            AddColumn("System_Contact_BusinessHomePage",  false,  true);
            AddColumn("System_Contact_BusinessTelephone",  false,  true);
            AddColumn("System_Contact_CallbackTelephone",  false,  true);
            AddColumn("System_Contact_CarTelephone",  false,  true);
            AddColumn("System_Contact_Children",  false,  true);
            AddColumn("System_Contact_CompanyMainTelephone",  false,  true);
            AddColumn("System_Contact_Department",  false,  true);
            AddColumn("System_Contact_EmailAddress",  false,  true);
            AddColumn("System_Contact_EmailAddresses",  false,  true);
            AddColumn("System_Contact_EmailName",  false,  true);
            AddColumn("System_Contact_FileAsName",  false,  true);
            AddColumn("System_Contact_FirstName",  false,  true);
            AddColumn("System_Contact_FullName",  false,  true);
            AddColumn("System_Contact_Gender",  false,  true);
            AddColumn("System_Contact_Hobbies",  false,  true);
            AddColumn("System_Contact_HomeAddress",  false,  true);
            AddColumn("System_Contact_HomeAddressCity",  false,  true);
            AddColumn("System_Contact_HomeAddressCountry",  false,  true);
            AddColumn("System_Contact_HomeAddressPostalCode",  false,  true);
            AddColumn("System_Contact_HomeAddressPostOfficeBox",  false,  true);
            AddColumn("System_Contact_HomeAddressState",  false,  true);
            AddColumn("System_Contact_HomeAddressStreet",  false,  true);
            AddColumn("System_Contact_HomeFaxNumber",  false,  true);
            AddColumn("System_Contact_HomeTelephone",  false,  true);
            AddColumn("System_Contact_IMAddress",  false,  true);
            AddColumn("System_Contact_JA_CompanyNamePhonetic", false,  true);
            AddColumn("System_Contact_JA_FirstNamePhonetic",  false,  true);
            AddColumn("System_Contact_JA_LastNamePhonetic",  false,  true);
            AddColumn("System_Contact_JobTitle",  false,  true);
            AddColumn("System_Contact_Label",  false,  true);
            AddColumn("System_Contact_LastName",  false,  true);
            AddColumn("System_Contact_MailingAddress",  false,  true);
            AddColumn("System_Contact_MiddleName",  false,  true);
            AddColumn("System_Contact_MobileTelephone",  false,  true);
            AddColumn("System_Contact_NickName",  false,  true);
            AddColumn("System_Contact_OfficeLocation",  false,  true);
            AddColumn("System_Contact_OtherAddress",  false,  true);
            AddColumn("System_Contact_OtherAddressCity",  false,  true);
            AddColumn("System_Contact_OtherAddressCountry",  false,  true);
            AddColumn("System_Contact_OtherAddressPostalCode",  false,  true);
            AddColumn("System_Contact_OtherAddressPostOfficeBox",  false,  true);
            AddColumn("System_Contact_OtherAddressState",  false,  true);
            AddColumn("System_Contact_OtherAddressStreet",  false,  true);
            AddColumn("System_Contact_PagerTelephone",  false,  true);
            AddColumn("System_Contact_PersonalTitle",  false,  true);
            AddColumn("System_Contact_PrimaryAddressCity",  false,  true);
            AddColumn("System_Contact_PrimaryAddressCountry",  false,  true);
            AddColumn("System_Contact_PrimaryAddressPostalCode",  false,  true);
            AddColumn("System_Contact_PrimaryAddressPostOfficeBox"    ,false,  true);
            AddColumn("System_Contact_PrimaryAddressState",  false,  true);
            AddColumn("System_Contact_PrimaryAddressStreet",  false,  true);
            AddColumn("System_Contact_PrimaryEmailAddress",  false,  true);
            AddColumn("System_Contact_PrimaryTelephone",  false,  true);
            AddColumn("System_Contact_Profession",  false,  true);
            AddColumn("System_Contact_SpouseName",  false,  true);
            AddColumn("System_Contact_Suffix",  false,  true);
            AddColumn("System_Contact_WebPage",  false,  true);
            AddColumn("System_FileAttributes",  false,  true);
            AddColumn("System_FileExtension",  false,  true);
            AddColumn("System_FileFRN",  false,  true);
            AddColumn("System_FileName",  false,  true);
            AddColumn("System_FileOwner",  false,  true);
            AddColumn("System_FlagColor",  false,  true);
            AddColumn("System_FlagColorText",  false,  true);
            AddColumn("System_FlagStatus",  false,  true);
            AddColumn("System_FlagStatusText",  false,  true);
            AddColumn("System_Image_BitDepth",  false,  true);
            AddColumn("System_Image_Compression",  false,  true);
            AddColumn("System_Image_CompressionText",  false,  true);
            AddColumn("System_Image_Dimensions",  false,  true);
            AddColumn("System_Image_HorizontalResolution",  false,  true);
            AddColumn("System_Image_HorizontalSize",  false,  true);
            AddColumn("System_Image_VerticalResolution",  false,  true);
            AddColumn("System_Image_VerticalSize",  false,  true);
            AddColumn("System_Importance",  false,  true);
            AddColumn("System_ImportanceText",  false,  true);
            AddColumn("System_Keywords",  false,  true);
            AddColumn("System_Message_AttachmentNames",  false,  true);
            AddColumn("System_Message_BccAddress",  false,  true);
            AddColumn("System_Message_BccName",  false,  true);
            AddColumn("System_Message_CcAddress",  false,  true);
            AddColumn("System_Message_CcName",  false,  true);
            AddColumn("System_Message_ConversationID",  false,  true);
            AddColumn("System_Message_SenderAddress",  false,  true);
            AddColumn("System_Message_SenderName",  false,  true);
            AddColumn("System_Music_AlbumArtist",  false,  true);
            AddColumn("System_Music_AlbumTitle",  false,  true);
            AddColumn("System_Music_Artist",  false,  true);
            AddColumn("System_Music_TrackNumber",  false,  true);
            AddColumn("System_Photo_Aperture",  false,  true);
            AddColumn("System_Photo_CameraManufacturer",  false,  true);
            AddColumn("System_Photo_CameraModel",  false,  true);
            AddColumn("System_Photo_ContrastText",  false,  true);
            AddColumn("System_Photo_DateTaken",  false,  true);
            AddColumn("System_Photo_Event",  false,  true);
            AddColumn("System_Photo_ISOSpeed",  false,  true);
            AddColumn("System_Photo_Orientation",  false,  true);
            AddColumn("System_Photo_WhiteBalanceText",  false,  true);
            AddColumn("System_RecordedTV_ChannelNumber",  false,  true);
            AddColumn("System_RecordedTV_DateContentExpires",  false,  true);
            AddColumn("System_RecordedTV_EpisodeName",  false,  true);
            AddColumn("System_RecordedTV_IsATSCContent",  false,  true);
            AddColumn("System_RecordedTV_IsClosedCaptioningAvailable",  false,  true);
            AddColumn("System_RecordedTV_IsDTVContent",  false,  true);
            AddColumn("System_RecordedTV_IsHDContent",  false,  true);
            AddColumn("System_RecordedTV_IsRepeatBroadcast",  false,  true);
            AddColumn("System_RecordedTV_IsSAP",            false,  true);
            AddColumn("System_RecordedTV_OriginalBroadcastDate",  false,  true);
            AddColumn("System_RecordedTV_ProgramDescription",  false,  true);
            AddColumn("System_RecordedTV_RecordingTime",  false,  true);
            AddColumn("System_RecordedTV_StationCallSign",  false,  true);
            AddColumn("System_RecordedTV_StationName",  false,  true);
            AddColumn("System_Software_DateLastUsed",  false,  true);
            AddColumn("System_Subject",  false,  true);
            AddColumn("System_Title",  false,  true);
            AddColumn("System_Video_Compression",  false,  true);
            AddColumn("System_Video_Director",  false,  true);
            AddColumn("System_Video_StreamName",  false,  true);
                                               
            // These twelve follow DocID and System_Author in the simple column order, so they
            // occupy indexes 2 to 13 of the CSV columns.
            AddColumn("System_DateCreated",  true,  true);
            AddColumn("System_DateModified",  true,  true);
            AddColumn("System_ItemFolderPathDisplay",  true,  true);
            AddColumn("System_ItemName",  true,  true);
            AddColumn("System_ItemTypeText",  true,  true);
            AddColumn("System_Message_DateReceived",  true,  true);
            AddColumn("System_Message_DateSent",  true,  true);
            AddColumn("System_Message_FromAddress",  true,  true);
            AddColumn("System_Message_FromName",  true,  true);
            AddColumn("System_Message_ToAddress",  true,  true);
            AddColumn("System_Message_ToName",  true,  true);
            AddColumn("System_Size",  true,  true);
                                               
                                               
            // Registered last, so with summaries on it is the final element (index 158) of headers
            // and of the summary row data.
            AddColumn("System_Search_AutoSummary",  false,  true);
        }


        /// <summary>
        /// Adds one column to all three parallel lists in one step, keeping their counts equal.
        /// Example: AddColumn("System_Comment", false, true) with summaries off returns at once and
        /// registers nothing. With summaries on it adds the name at the next index, false to
        /// columnsPos and true to summaryPos, and records the name in summarySet.
        /// </summary>
        void AddColumn(string name,bool isColumn,bool isSummary)
        {
            // The return comes before any list is touched, so the three lists stay aligned; adding
            // to only some of them would shift every later index.
            if (!summary && !isColumn)
            {
                return;
            }
            columnsPos.Add(isColumn);
            summaryPos.Add(isSummary);
            headers.Add(name);
            // Hashtable.Add throws ArgumentException when a key is already present, so each name
            // registered with isColumn false must appear only once in the constructor.
            if (summary && !isColumn)
            {
                summarySet.Add(name, true);
            }
            return;
        }

        /// <summary>
        /// Returns a shallow copy, so a caller that adds or removes entries does not change the
        /// order the row getters depend on.
        /// </summary>
        public ArrayList ColumnsSet
        {
            get
            {
                return (ArrayList)headers.Clone();
            }
        }
        /// <summary>
        /// Names whose columnsPos flag is true, in registration order. A new list is built on each
        /// call, so a caller may append to it, as IaBlobWriter does with its offset columns. It
        /// holds the same 14 names whatever extractSummary is.
        /// </summary>
        public ArrayList SimpleColumnsNames
        {
            get
            {
                ArrayList result = new ArrayList();
                for (int i = 0; i < headers.Count; i++)
                {
                    if ((bool)columnsPos[i])
                    {
                        result.Add(headers[i]);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Names whose summaryPos flag is true. Every registration passes true, so this equals the
        /// full header list: 14 names without summaries and 159 with them.
        /// </summary>
        public ArrayList SummaryColumnsNames
        {
            get
            {
                ArrayList result = new ArrayList();
                for (int i = 0; i < headers.Count; i++)
                {
                    if ((bool)summaryPos[i])
                    {
                        result.Add(headers[i]);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the value at index 0, which holds DocID because that column is registered first;
        /// rowData must not be empty.
        /// </summary>
        public object getRowId(ArrayList rowData)
        {
            return rowData[0];
        }

        /// <summary>
        /// Picks values from dataRow by header position, so dataRow must be in ColumnsSet order and
        /// hold at least as many elements as headers; a shorter row makes the ArrayList indexer
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public ArrayList getSummaryRowData(ArrayList dataRow)
        {
            ArrayList result = new ArrayList();
            for (int i = 0; i < headers.Count; i++)
            {
                if ((bool)summaryPos[i])
                {
                    result.Add(dataRow[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Same positional filter as getSummaryRowData but on columnsPos, so the result lines up
        /// with SimpleColumnsNames. Example: with summaries on, the values at indexes 0, 2 and 146
        /// to 157 are returned; with them off, indexes 0 to 13 are returned.
        /// </summary>
        public ArrayList getSimpleRowData(ArrayList dataRow)
        {
            ArrayList result = new ArrayList();
            for (int i = 0; i < headers.Count; i++)
            {
                if ((bool)columnsPos[i])
                {
                    result.Add(dataRow[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// True only for names registered with isColumn false while summaries were extracted. With
        /// extractSummary false the set is empty, so this is always false, and simple names such as
        /// DocID are never in it.
        /// </summary>
        public bool isSummary(string columnName)
        {
            return summarySet.Contains(columnName);
        }

        /// <summary>
        /// Reports the constructor flag; IaBlobWriter checks it to decide whether to write the .dat
        /// file and the offset columns.
        /// </summary>
        public bool ExtractSummary
        {
            get
            {
                return summary;
            }
        }
    }
}
