/*
 * Plain data holders with public fields and no behaviour; xData builds its SQL from these fields
 * by reflection and copies result columns back into them. String fields start as string.Empty, and
 * xData's Select leaves a field at that initializer when its column is NULL or missing, so strings
 * read back come out empty rather than null. The classes marked Serializable can be kept in
 * session or view state, which oSurfaceControlParcel relies on for the oSurface and oSurfaceItem
 * it carries.
 */
using System;

// The site's entities: each stored one is the table of its name less the leading o, with these members as columns.

[Serializable]
public class oUser
{
    /// <summary>
    /// The key: xData's writes leave out the field named as keyField, so with "recId" an insert
    /// omits it and returns the new row id, and an update matches on it.
    /// </summary>
    public int recId;
    public string customerCode = string.Empty;
    public int userType;
    public int mimicUserType;
    public string name = string.Empty;
    public string surname = string.Empty;
    public string email = string.Empty;
    public string tel = string.Empty;
    public string password = string.Empty;
    public string cookieId = string.Empty;
    /// <summary>
    /// Stored as 1 or 0; as a criteria value, "1" or "true" in any case matches true and anything
    /// else matches false.
    /// </summary>
    public bool isActive;
    public bool isTermsAccepted;
    public bool isSetup;
    public bool isReset;
    public string resetCode = string.Empty;
    /// <summary>
    /// DateTimes are stored as "yyyy-MM-dd HH:mm:ss" text, so milliseconds are lost on a save.
    /// </summary>
    public DateTime dateCreated;
    public DateTime dateUpdated;
    public DateTime dateLoggedOn;
}

[Serializable]
public class oSetup
{
    public int recId;
    public string code = string.Empty;
    public string customer = string.Empty;
    public string tradingAs = string.Empty;
    public bool isWebsite;
    public string securePath = string.Empty;
    public bool isGoogleSignIn;
    public string theme = string.Empty;
    public string logoUploaded = string.Empty;
    public string communicationEmail = string.Empty;
    public string sendingEmailName = string.Empty;
    public string licenceKey = string.Empty;
}

public class oLicence
{
    public int recId;
    public string licenceKey = string.Empty;
    public string customerCode = string.Empty;
}

public class oPermission
{
    public int recId;
    public int userType;
    public string pagePath = string.Empty;
}

public class oExceptions
{
    public int recId;
    public string module = string.Empty;
    public string method = string.Empty;
    public int userId;
    public string Exception = string.Empty;
}

public class oContent
{
    public int recId;
    public string title = string.Empty;
    public string contentHTML = string.Empty;
    public bool isActive;
    public int sequence;
}

public class oGallery
{
    public int recId;
    public string title = string.Empty;
    public string fileName = string.Empty;
    public int pictureTypeId;
    public bool isActive;
}

public class oBanner
{
    public int recId;
    public int bannerTypeId;
    public string fileName = string.Empty;
    public string caption = string.Empty;
    public bool isActive;
    public int sequence;
}

public class oModule
{
    public int recId;
    public string module = string.Empty;
    public string control = string.Empty;
    public bool isActive;
}

public class oPromotion
{
    public int recId;
    public string caption = string.Empty;
    public int layoutTypeId;
    public bool isActive;
    public bool showOnHome;
    /// <summary>
    /// Stored in the same sortable text, so a criteria value of "~&lt;=" followed by a date
    /// compares these dates in time order.
    /// </summary>
    public DateTime startDate;
    public DateTime endDate;
}

public class oPromotionFile
{
    public int recId;
    public int promotionId;
    public string fileName = string.Empty;
    public string path = string.Empty;
    public bool isActive;
}

[Serializable]
public class oCanvas
{
    public int recId;
    public string name = string.Empty;
    public string seoTitle = string.Empty;
    public string seoKeywords = string.Empty;
    public string seoDescription = string.Empty;
    public bool isActive;
    public bool isSecureLandingPage;
    public int sequence;
    public int surfaceId;
}

[Serializable]
public class oSurface
{
    public int recId;
    /// <summary>
    /// The surface's generated control is written as this name plus ".ascx", so it must be usable
    /// as a file name.
    /// </summary>
    public string name = string.Empty;
}

[Serializable]
public class oSurfaceField
{
    public int recId;
    public int surfaceId;
    /// <summary>
    /// 0 marks a top-level field; otherwise it is the recId of the field this one nests under when
    /// the control is generated.
    /// </summary>
    public int parentId;
    /// <summary>
    /// Serves as the generated control's ID, the key ReloadControl finds it by, and its column name
    /// in GetSurfaceData, so it must be unique within a surface.
    /// </summary>
    public string surfaceFieldName = string.Empty;
    public string surfaceFieldDisplay = string.Empty;
    /// <summary>
    /// Only the Checkbox type of pNums.FieldType is told apart: it gets a CheckBox and the bool
    /// value, and every other type gets a TextBox and the text value.
    /// </summary>
    public int surfaceFieldTypeId;
    public int sequence;
}

[Serializable]
public class oSurfaceItem
{
    public int recId;
    public int surfaceId;
    public int createdBy;
    public DateTime dateCreated;
    public bool isActive;
    /// <summary>
    /// Items with this set are left out of GetSurfaceData unless includeDeleted is passed.
    /// </summary>
    public bool isDeleted;
}

[Serializable]
public class oSurfaceFieldData
{
    public int recId;
    public int surfaceId;
    public int surfaceItemId;
    /// <summary>
    /// Criteria that name it as "surfaceFieldId" still match, since Select looks members up
    /// ignoring case.
    /// </summary>
    public int surfaceFieldID;
    /// <summary>
    /// One row per item and field is expected: ReloadControl takes the first match and
    /// GetSurfaceData keeps the last.
    /// </summary>
    public string surfaceFieldValueChar = string.Empty;
    public bool surfaceFieldValueBool;
}

/// <summary>What the Canvas page hands on (session, view state) to load a surface app's control.</summary>
[Serializable]
public class oSurfaceControlParcel
{
    /// <summary>
    /// Mirrors ISurfaceBase's properties, with IsView and IsNew carrying the matching arguments of
    /// ReloadControl.
    /// </summary>
    public string ControlPath = string.Empty;
    public string ID = string.Empty;
    public oSurface SurfaceApp;
    public oSurfaceItem SurfaceAppItem;
    public int SurfaceAppItemId;
    public int ParentSurfaceId;
    public int ParentSurfaceItemId;
    public bool IsChildSurface;
    public bool IsSubChildSurface;
    public bool IsClone;
    public bool IsView;
    public bool IsNew;
}

public class oSubscriber
{
    public int recId;
    public string name = string.Empty;
    public string email = string.Empty;
    public bool isActive;
}

public class oSubscriberSMS
{
    public int recId;
    public string name = string.Empty;
    public string mobile = string.Empty;
    public bool isActive;
}

public class oTemplate
{
    public int recId;
    public int templateTypeId;
    public string templateName = string.Empty;
    public string templateContent = string.Empty;
}

public class oEmail
{
    public string fromAddress = string.Empty;
    public string toAddress = string.Empty;
    public string bccAddress = string.Empty;
    public string Subject = string.Empty;
    public string Body = string.Empty;
}

public class oGoogleUser
{
    public int recId;
    public int userId;
    public string profileId = string.Empty;
    public string name = string.Empty;
    public string givenName = string.Empty;
    public string familyName = string.Empty;
    public string email = string.Empty;
    public string imageURL = string.Empty;
}

public class oAccessUsers
{
    /// <summary>
    /// Has no recId, so writes through xData must pass "userId" as keyField to keep it out of the
    /// insert and to match on it in an update.
    /// </summary>
    public int userId;
    public string userFirstname = string.Empty;
    public string userLastname = string.Empty;
    public string userEmailAddress = string.Empty;
    public bool isActive;
    public bool isPurged;
}

public class oDownloadSubmission
{
    public int recId;
    public string name = string.Empty;
    public string email = string.Empty;
    public string tel = string.Empty;
    public DateTime dateSubmitted;
}

public class oImageMap
{
    public int recId;
    public int surfaceItemId;
    public int surfaceFieldId;
    public int posX;
    public int posY;
    public int sequence;
    public string imageMapNote = string.Empty;
    public bool isActive;
    public DateTime dateSaved;
}

public class oMedicalPatientComplaints
{
    public int recId;
    public string bodyMap = string.Empty;
}

public class oCalendarEntry
{
    public int recId;
    /// <summary>
    /// xCalendar.SearchCalendar reads entries by this field and orders them by title.
    /// </summary>
    public int calendarId;
    public string title = string.Empty;
}
