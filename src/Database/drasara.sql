-- The program's database, made from this script when drasara.db does not exist.
-- Dates are stored as 'yyyy-MM-dd HH:mm:ss'.
CREATE TABLE LogDetails (id INTEGER PRIMARY KEY, Type TEXT, Date TEXT, Virus TEXT, ScanObject TEXT, LogEntry TEXT, TimeElapsed TEXT);
CREATE TABLE Error_Details (id INTEGER PRIMARY KEY, reg_id TEXT, Name TEXT, Root TEXT, key TEXT, value TEXT, extract TEXT, data TEXT, createdon TEXT, errortype TEXT);
CREATE TABLE Error_Details_logs (Name TEXT, Value TEXT, createdon TEXT, Root TEXT, errortype TEXT);
CREATE TABLE setting_logs (Type TEXT, Createdon TEXT);
CREATE TABLE Virus_Delete_logs (File_Name TEXT, File_Location TEXT, Delete_date TEXT, Scan_type TEXT);
CREATE TABLE Software_Settings (Signature_version TEXT, Soft_Version TEXT, Toolfreeno TEXT, sign_web_id TEXT, Soft_Update_Date TEXT, Signature_update_Date TEXT);
CREATE TABLE User_details (password TEXT, cnf_password TEXT);
CREATE TABLE Activation (id INTEGER, Install_date TEXT, Program_Name TEXT, Code TEXT, Expiry_Date TEXT, Status TEXT, valid_days TEXT, Email TEXT, Is_Track TEXT, Name TEXT, Contact_no TEXT);
CREATE TABLE Settings (setting_key TEXT, setting_value TEXT);
-- The signatures that the scanner matches by the MD5 of a file's content.
CREATE TABLE Virus_Signatures (Virus_Name TEXT, MD5 TEXT, errortype TEXT);

INSERT INTO Software_Settings VALUES ('1.0', '1.0', '1-800-555-0100', '1', datetime('now', 'localtime'), datetime('now', 'localtime'));
INSERT INTO Settings VALUES ('System_Startup', 'False');
INSERT INTO Settings VALUES ('Compress_Scan', 'True');
INSERT INTO Settings VALUES ('Removal_Drive_Scan', 'False');
INSERT INTO Settings VALUES ('Password_Protect', 'False');
-- No real-time protection exists in this program.
INSERT INTO Settings VALUES ('Real_Scan', 'False');
INSERT INTO Settings VALUES ('Autoupdate_Signature', 'Is_Mannualset');
-- The EICAR anti-virus test file.
INSERT INTO Virus_Signatures VALUES ('EICAR-Test-File', '44d88612fea8a8f36de82e1278abb02f', 'Malware');
