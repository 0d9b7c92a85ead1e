-- The acs_parking database of the parking service: its user, the tables it reads and writes,
-- the parameter rows of pb_sysparam, one charge rule and the alarm dictionary row.
CREATE DATABASE IF NOT EXISTS acs_parking DEFAULT CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'parking'@'localhost' IDENTIFIED BY 'parking';
GRANT ALL ON acs_parking.* TO 'parking'@'localhost';
GRANT ALL ON acs_parking_bak.* TO 'parking'@'localhost';
USE acs_parking;

CREATE TABLE IF NOT EXISTS pb_sysparam (RecordId INT PRIMARY KEY, ParamName VARCHAR(50), IntParam INT, VarCharParam VARCHAR(200));
CREATE TABLE IF NOT EXISTS pb_pstation (StationID INT AUTO_INCREMENT PRIMARY KEY, StationNo VARCHAR(20), StationName VARCHAR(100), IpAddress VARCHAR(50), StationRun INT);
-- StationType: B, E, D ticket boxes and exit stations, J kiosks. ServerIp: the service that prompts there.
CREATE TABLE IF NOT EXISTS pb_station (StationID INT AUTO_INCREMENT PRIMARY KEY, StationNo VARCHAR(20), StationType CHAR(1), ChannelID INT, ServerIp VARCHAR(50), StationIp VARCHAR(50), StationPort INT);
CREATE TABLE IF NOT EXISTS tc_ledinfo (LedID INT AUTO_INCREMENT PRIMARY KEY, LedType VARCHAR(10), LedIp VARCHAR(50), Port INT);
-- InOutType: 0 entry, 1 exit.
CREATE TABLE IF NOT EXISTS pb_channel (ChannelID INT PRIMARY KEY, ChannelName VARCHAR(50), InOutType INT);
CREATE TABLE IF NOT EXISTS pb_camera (CameraID INT AUTO_INCREMENT PRIMARY KEY, CameraIp VARCHAR(50), CameraType INT, ChannelID INT);
CREATE OR REPLACE VIEW view_camerabychannel AS
  SELECT c.CameraID, c.CameraIp, c.CameraType, c.ChannelID, h.ChannelName, h.InOutType FROM pb_camera c JOIN pb_channel h ON h.ChannelID = c.ChannelID;
CREATE TABLE IF NOT EXISTS tc_chargerule (RuleID INT AUTO_INCREMENT PRIMARY KEY, RuleName VARCHAR(50), UserType VARCHAR(10), FreeMinutes INT, FirstMinutes INT,
  FirstMoney DECIMAL(10,2), UnitMinutes INT, UnitMoney DECIMAL(10,2), DayMaxMoney DECIMAL(10,2));
CREATE TABLE IF NOT EXISTS tc_usercrdtm_in (RecordID INT AUTO_INCREMENT PRIMARY KEY, CarCode VARCHAR(20), CardNo VARCHAR(50), InTime DATETIME, ChannelID INT, ImagePath VARCHAR(255));
CREATE TABLE IF NOT EXISTS tc_chargerecordinfo (RecordID INT AUTO_INCREMENT PRIMARY KEY, CarCode VARCHAR(20), InTime DATETIME, ChargeDate DATETIME, ChargeType INT,
  ChargeSource VARCHAR(20), ChannelID INT, ChargeRuleID INT, ChargeUserID INT, AmountType INT, CarStyleid INT, ChargeMoney DECIMAL(10,2) DEFAULT 0);
CREATE TABLE IF NOT EXISTS tc_chargerecordinfototalbyday (ChargeDay DATE PRIMARY KEY, RecordCount INT, TotalMoney DECIMAL(12,2));
CREATE TABLE IF NOT EXISTS tc_systemalarm (AlarmID INT AUTO_INCREMENT PRIMARY KEY, AlarmSource INT, StationNo VARCHAR(20), AlarmType INT, AlarmContent VARCHAR(500), AlarmTime DATETIME, AlarmLevel INT);
CREATE TABLE IF NOT EXISTS pb_dictype (DicID INT AUTO_INCREMENT PRIMARY KEY, DicType INT, DicCode VARCHAR(20), DicName VARCHAR(100));
CREATE TABLE IF NOT EXISTS tc_upload_httprequest (ID INT AUTO_INCREMENT PRIMARY KEY, AddDate DATETIME, DataType VARCHAR(50), Url VARCHAR(500), Data TEXT);

-- IntParam 1 switches a feature on.
INSERT IGNORE INTO pb_sysparam (RecordId, ParamName, IntParam, VarCharParam) VALUES
  (1, '车场唯一标志', 0, ''), (2, '银商支付', 0, NULL), (3, '上传银联数据', 0, NULL), (4, '优财车场', 1, NULL), (5, '数据转移', 1, NULL),
  (6, '数据保留天数', 365, NULL), (7, '图片日志保存天数', 30, NULL), (8, '信息发布', 1, NULL), (9, '机器人心跳间隔', 30, NULL);
INSERT IGNORE INTO tc_chargerule (RuleID, RuleName, UserType, FreeMinutes, FirstMinutes, FirstMoney, UnitMinutes, UnitMoney, DayMaxMoney) VALUES
  (1, '临时车收费', '1', 15, 60, 5, 30, 2, 30);
-- DicType 0 is DictTab.通道警报类型.
INSERT IGNORE INTO pb_dictype (DicID, DicType, DicCode, DicName) VALUES (1, 0, '8', '车辆滞留');
