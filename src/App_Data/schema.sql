-- The site's tables: prefix + entity name less its leading o, a column per public member.
CREATE TABLE pal_User (recId INTEGER PRIMARY KEY AUTOINCREMENT, customerCode TEXT COLLATE NOCASE, userType INTEGER, mimicUserType INTEGER,
  name TEXT COLLATE NOCASE, surname TEXT COLLATE NOCASE, email TEXT COLLATE NOCASE, tel TEXT COLLATE NOCASE, password TEXT, cookieId TEXT COLLATE NOCASE,
  isActive INTEGER, isTermsAccepted INTEGER, isSetup INTEGER, isReset INTEGER, resetCode TEXT COLLATE NOCASE,
  dateCreated DATETIME, dateUpdated DATETIME, dateLoggedOn DATETIME);
CREATE TABLE pal_Setup (recId INTEGER PRIMARY KEY AUTOINCREMENT, code TEXT COLLATE NOCASE, customer TEXT COLLATE NOCASE, tradingAs TEXT COLLATE NOCASE,
  isWebsite INTEGER, securePath TEXT COLLATE NOCASE, isGoogleSignIn INTEGER, theme TEXT COLLATE NOCASE, logoUploaded TEXT COLLATE NOCASE,
  communicationEmail TEXT COLLATE NOCASE, sendingEmailName TEXT COLLATE NOCASE, licenceKey TEXT COLLATE NOCASE);
CREATE TABLE pal_Licence (recId INTEGER PRIMARY KEY AUTOINCREMENT, licenceKey TEXT COLLATE NOCASE, customerCode TEXT COLLATE NOCASE);
CREATE TABLE pal_Permission (recId INTEGER PRIMARY KEY AUTOINCREMENT, userType INTEGER, pagePath TEXT COLLATE NOCASE);
CREATE TABLE pal_Exceptions (recId INTEGER PRIMARY KEY AUTOINCREMENT, module TEXT COLLATE NOCASE, method TEXT COLLATE NOCASE, userId INTEGER, Exception TEXT COLLATE NOCASE);
CREATE TABLE pal_Content (recId INTEGER PRIMARY KEY AUTOINCREMENT, title TEXT COLLATE NOCASE, contentHTML TEXT COLLATE NOCASE, isActive INTEGER, sequence INTEGER);
CREATE TABLE pal_Gallery (recId INTEGER PRIMARY KEY AUTOINCREMENT, title TEXT COLLATE NOCASE, fileName TEXT COLLATE NOCASE, pictureTypeId INTEGER, isActive INTEGER);
CREATE TABLE pal_Banner (recId INTEGER PRIMARY KEY AUTOINCREMENT, bannerTypeId INTEGER, fileName TEXT COLLATE NOCASE, caption TEXT COLLATE NOCASE, isActive INTEGER, sequence INTEGER);
CREATE TABLE pal_Module (recId INTEGER PRIMARY KEY AUTOINCREMENT, module TEXT COLLATE NOCASE, control TEXT COLLATE NOCASE, isActive INTEGER);
CREATE TABLE pal_Promotion (recId INTEGER PRIMARY KEY AUTOINCREMENT, caption TEXT COLLATE NOCASE, layoutTypeId INTEGER, isActive INTEGER, showOnHome INTEGER,
  startDate DATETIME, endDate DATETIME);
CREATE TABLE pal_PromotionFile (recId INTEGER PRIMARY KEY AUTOINCREMENT, promotionId INTEGER, fileName TEXT COLLATE NOCASE, path TEXT COLLATE NOCASE, isActive INTEGER);
CREATE TABLE pal_Canvas (recId INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE, seoTitle TEXT COLLATE NOCASE, seoKeywords TEXT COLLATE NOCASE,
  seoDescription TEXT COLLATE NOCASE, isActive INTEGER, isSecureLandingPage INTEGER, sequence INTEGER, surfaceId INTEGER);
CREATE TABLE pal_Surface (recId INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE);
CREATE TABLE pal_SurfaceField (recId INTEGER PRIMARY KEY AUTOINCREMENT, surfaceId INTEGER, parentId INTEGER, surfaceFieldName TEXT COLLATE NOCASE,
  surfaceFieldDisplay TEXT COLLATE NOCASE, surfaceFieldTypeId INTEGER, sequence INTEGER);
CREATE TABLE pal_SurfaceItem (recId INTEGER PRIMARY KEY AUTOINCREMENT, surfaceId INTEGER, createdBy INTEGER, dateCreated DATETIME, isActive INTEGER, isDeleted INTEGER);
CREATE TABLE pal_SurfaceFieldData (recId INTEGER PRIMARY KEY AUTOINCREMENT, surfaceId INTEGER, surfaceItemId INTEGER, surfaceFieldID INTEGER,
  surfaceFieldValueChar TEXT COLLATE NOCASE, surfaceFieldValueBool INTEGER);
CREATE TABLE pal_Subscriber (recId INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE, email TEXT COLLATE NOCASE, isActive INTEGER);
CREATE TABLE pal_SubscriberSMS (recId INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE, mobile TEXT COLLATE NOCASE, isActive INTEGER);
CREATE TABLE pal_Template (recId INTEGER PRIMARY KEY AUTOINCREMENT, templateTypeId INTEGER, templateName TEXT COLLATE NOCASE, templateContent TEXT COLLATE NOCASE);
CREATE TABLE pal_GoogleUser (recId INTEGER PRIMARY KEY AUTOINCREMENT, userId INTEGER, profileId TEXT COLLATE NOCASE, name TEXT COLLATE NOCASE,
  givenName TEXT COLLATE NOCASE, familyName TEXT COLLATE NOCASE, email TEXT COLLATE NOCASE, imageURL TEXT COLLATE NOCASE);
CREATE TABLE AccessUsers (userId INTEGER PRIMARY KEY AUTOINCREMENT, userFirstname TEXT COLLATE NOCASE, userLastname TEXT COLLATE NOCASE,
  userEmailAddress TEXT COLLATE NOCASE, isActive INTEGER, isPurged INTEGER);
CREATE TABLE pal_DownloadSubmission (recId INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE, email TEXT COLLATE NOCASE, tel TEXT COLLATE NOCASE, dateSubmitted DATETIME);
CREATE TABLE pal_ImageMap (recId INTEGER PRIMARY KEY AUTOINCREMENT, surfaceItemId INTEGER, surfaceFieldId INTEGER, posX INTEGER, posY INTEGER, sequence INTEGER,
  imageMapNote TEXT COLLATE NOCASE, isActive INTEGER, dateSaved DATETIME);
CREATE TABLE pal_MedicalPatientComplaints (recId INTEGER PRIMARY KEY AUTOINCREMENT, bodyMap TEXT COLLATE NOCASE);
CREATE TABLE pal_CalendarEntry (recId INTEGER PRIMARY KEY AUTOINCREMENT, calendarId INTEGER, title TEXT COLLATE NOCASE);

INSERT INTO pal_Setup (code, customer, tradingAs, isWebsite, securePath, isGoogleSignIn, theme, logoUploaded, communicationEmail, sendingEmailName, licenceKey)
  VALUES ('SITE-1', 'Northwind Software Website', '', 1, '', 0, '', '', 'info@northwind.example', 'Northwind Software', '');
INSERT INTO pal_Module (recId, module, control, isActive) VALUES (1, 'Surfaces', 'module/surface.ascx', 1);
INSERT INTO pal_Template (templateTypeId, templateName, templateContent) VALUES
  (1, 'Registration', '<p>Dear {name},</p><p>Thank you for registering with us. You can now sign in with {email}.</p>'),
  (1, 'Secure Registration', '<p>Dear {name},</p><p>Thank you for registering. Please follow <a href="{secureAuth}">this link</a> to activate your account and sign in.</p>'),
  (1, 'Password Reset', '<p>A password reset was asked for your account.</p><p>Please follow <a href="{WebAddress}/reset.aspx?q={encCode}">this link</a> within 12 hours to choose a new password.</p>'),
  (1, 'Website Enquiry', '<p>Name: {ContactName}</p><p>Email: {ContactFromEmail}</p><p>Message: {ContactMessageBody}</p><p>Subscribe: {sub}</p>');
