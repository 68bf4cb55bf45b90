-- Server tables
-- Tables behind the SQL of Model/*.cs, ActionClass.cs and Program.cs (namespace UpdateImg).
-- Re-runnable: tables are created only when missing, views are replaced, settings rows are
-- inserted only when missing. Times held as int columns are Unix seconds.

-- Members: buyers (Opend 0) and merchants (Opend 1). Status 1 is frozen.
CREATE TABLE IF NOT EXISTS zxjy_user (
  id INT NOT NULL AUTO_INCREMENT,
  Username VARCHAR(50) NOT NULL DEFAULT '',
  PassWord VARCHAR(64) NOT NULL DEFAULT '',
  NickName VARCHAR(50) NOT NULL DEFAULT '',
  MyPhoto VARCHAR(255) NOT NULL DEFAULT '',
  Email VARCHAR(100) NOT NULL DEFAULT '',
  emailActive INT NOT NULL DEFAULT 0,
  QQToken VARCHAR(100) NOT NULL DEFAULT '',
  Money DECIMAL(12,2) NOT NULL DEFAULT 0,
  MinLi VARCHAR(20) NOT NULL DEFAULT '',
  VipLv INT NOT NULL DEFAULT 0,
  VipBuyTime INT NOT NULL DEFAULT 0,
  VipStopTime INT NOT NULL DEFAULT 0,
  JoinProtectPlan TINYINT UNSIGNED NOT NULL DEFAULT 0,
  JoinProtectPlanTime INT NOT NULL DEFAULT 0,
  JoinProtectPlanMoney VARCHAR(20) NOT NULL DEFAULT '',
  Score INT NOT NULL DEFAULT 0,
  Experience INT NOT NULL DEFAULT 0,
  Phon VARCHAR(20) NOT NULL DEFAULT '',
  PhonActive INT NOT NULL DEFAULT 0,
  Question VARCHAR(100) NOT NULL DEFAULT '',
  Answer VARCHAR(100) NOT NULL DEFAULT '',
  TrueName VARCHAR(50) NOT NULL DEFAULT '',
  Sex TINYINT UNSIGNED NOT NULL DEFAULT 0,
  IdNumber INT NOT NULL DEFAULT 0,
  RegIp VARCHAR(50) NOT NULL DEFAULT '',
  RegTime INT NOT NULL DEFAULT 0,
  LoginIp VARCHAR(50) NOT NULL DEFAULT '',
  LoginTime INT NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 0,
  Opend INT NOT NULL DEFAULT 0,
  SafePwd VARCHAR(64) NOT NULL DEFAULT '',
  ExamPass TINYINT UNSIGNED NOT NULL DEFAULT 0,
  PlaceOtherLogin TINYINT UNSIGNED NOT NULL DEFAULT 0,
  AuthPerson TINYINT UNSIGNED NOT NULL DEFAULT 0,
  AuthPersonStep1 TINYINT UNSIGNED NOT NULL DEFAULT 0,
  AuthPersonStep2 TINYINT UNSIGNED NOT NULL DEFAULT 0,
  SpreadMoney INT NOT NULL DEFAULT 0,
  forget INT NOT NULL DEFAULT 0,
  maxtask INT NOT NULL DEFAULT 0,
  parentid INT NOT NULL DEFAULT 0,
  ispromoter INT NOT NULL DEFAULT 0,
  bond INT NOT NULL DEFAULT 30,
  ShowStatus INT NOT NULL DEFAULT 0,
  iscommission INT NOT NULL DEFAULT 0,
  wechat VARCHAR(50) NOT NULL DEFAULT '',
  PRIMARY KEY (id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A merchant's task; mark links it to its model (zxjy_taskmodel) and time window (zxjy_tasktime).
-- number is the count of buyers wanted, qrnumber the count taken.
CREATE TABLE IF NOT EXISTS zxjy_task (
  id INT NOT NULL AUTO_INCREMENT,
  userid INT NOT NULL DEFAULT 0,
  shopid INT NOT NULL DEFAULT 0,
  proid INT NOT NULL DEFAULT 0,
  number INT NOT NULL DEFAULT 0,
  qrnumber INT NOT NULL DEFAULT 0,
  gettime INT NOT NULL DEFAULT 0,
  mark VARCHAR(50) NOT NULL DEFAULT '',
  remark VARCHAR(500) NOT NULL DEFAULT '',
  PRIMARY KEY (id),
  KEY ix_task_mark (mark)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Order price (price * auction) and the commission the merchant pays for each buyer.
CREATE TABLE IF NOT EXISTS zxjy_taskmodel (
  id INT NOT NULL AUTO_INCREMENT,
  mark VARCHAR(50) NOT NULL DEFAULT '',
  price DECIMAL(12,2) NOT NULL DEFAULT 0,
  auction INT NOT NULL DEFAULT 1,
  commission DECIMAL(12,2) NOT NULL DEFAULT 0,
  takenumber INT NOT NULL DEFAULT 0,
  PRIMARY KEY (id),
  KEY ix_taskmodel_mark (mark)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The window in which a task's buyers are handed out.
CREATE TABLE IF NOT EXISTS zxjy_tasktime (
  id INT NOT NULL AUTO_INCREMENT,
  mark VARCHAR(50) NOT NULL DEFAULT '',
  start DATETIME NULL,
  `end` DATETIME NULL,
  takenumber INT NOT NULL DEFAULT 0,
  PRIMARY KEY (id),
  KEY ix_tasktime_mark (mark)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A task handed to a buyer (userid); buyerid is the buyer's lorbetor_bindbuyer row.
CREATE TABLE IF NOT EXISTS zxjy_usertask (
  id INT NOT NULL AUTO_INCREMENT,
  tasksn VARCHAR(50) NOT NULL DEFAULT '',
  userid INT NOT NULL DEFAULT 0,
  shopid INT NOT NULL DEFAULT 0,
  taskid INT NOT NULL DEFAULT 0,
  status INT NOT NULL DEFAULT 0,
  addtime INT NOT NULL DEFAULT 0,
  updatetime INT NOT NULL DEFAULT 0,
  buyerid INT NOT NULL DEFAULT 0,
  tasktimeid INT NOT NULL DEFAULT 0,
  taskmodelid INT NOT NULL DEFAULT 0,
  tasktwoimg VARCHAR(255) NULL,
  ordersn VARCHAR(64) NULL,
  proid INT NOT NULL DEFAULT 0,
  orderimg VARCHAR(255) NULL,
  orderprice VARCHAR(20) NULL,
  paytype VARCHAR(20) NULL,
  flag INT NOT NULL DEFAULT 0,
  commission DECIMAL(12,2) NOT NULL DEFAULT 0,
  expressnum VARCHAR(64) NULL,
  merchantid INT NOT NULL DEFAULT 0,
  remark VARCHAR(255) NULL,
  showpicbtn INT NOT NULL DEFAULT 0,
  complaint INT NOT NULL DEFAULT 0,
  PRIMARY KEY (id),
  KEY ix_usertask_user (userid),
  KEY ix_usertask_task (taskid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Money ledger; updatetime holds the kind code (10 task, 11 recharge, -11 cancel, 20 withdrawal,
-- 30 review, 40 penalty); userid -1 is the platform.
CREATE TABLE IF NOT EXISTS zxjy_cashlog (
  id INT NOT NULL AUTO_INCREMENT,
  type VARCHAR(50) NOT NULL DEFAULT '',
  remoney DECIMAL(12,2) NOT NULL DEFAULT 0,
  increase DECIMAL(12,2) NOT NULL DEFAULT 0,
  beizhu VARCHAR(255) NOT NULL DEFAULT '',
  updatetime INT NOT NULL DEFAULT 0,
  addtime INT NOT NULL DEFAULT 0,
  userid INT NOT NULL DEFAULT 0,
  usertaskid INT NOT NULL DEFAULT 0,
  proid INT NOT NULL DEFAULT 0,
  shopid INT NOT NULL DEFAULT 0,
  paySN VARCHAR(255) NULL,
  payProvider VARCHAR(255) NULL,
  optUserID INT NOT NULL DEFAULT 0,
  PRIMARY KEY (id),
  KEY ix_cashlog_user (userid),
  KEY ix_cashlog_paysn (paySN),
  KEY ix_cashlog_proid (proid, updatetime)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS zxjy_scorelog (
  id INT NOT NULL AUTO_INCREMENT,
  userid INT NOT NULL DEFAULT 0,
  original_score INT NOT NULL DEFAULT 0,
  score_info INT NOT NULL DEFAULT 0,
  score_now INT NOT NULL DEFAULT 0,
  description VARCHAR(250) NOT NULL DEFAULT '',
  add_time INT NOT NULL DEFAULT 0,
  PRIMARY KEY (id),
  KEY ix_scorelog_user (userid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Withdrawal requests; status is text ('待确认', '已转账').
CREATE TABLE IF NOT EXISTS zxjy_outcash (
  id INT NOT NULL AUTO_INCREMENT,
  money DECIMAL(12,2) NOT NULL DEFAULT 0,
  cashtype TINYINT UNSIGNED NOT NULL DEFAULT 0,
  bankaccount VARCHAR(50) NOT NULL DEFAULT '',
  addtime INT NOT NULL DEFAULT 0,
  status VARCHAR(20) NOT NULL DEFAULT '待确认',
  userid INT NOT NULL DEFAULT 0,
  updatetime INT NOT NULL DEFAULT 0,
  PRIMARY KEY (id),
  KEY ix_outcash_user (userid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS zxjy_shop (
  sid INT NOT NULL AUTO_INCREMENT,
  userid INT NOT NULL DEFAULT 0,
  type INT NOT NULL DEFAULT 0,
  manager_num VARCHAR(50) NOT NULL DEFAULT '',
  shopname VARCHAR(100) NOT NULL DEFAULT '',
  nature INT NOT NULL DEFAULT 0,
  sendname VARCHAR(50) NOT NULL DEFAULT '',
  sendphone VARCHAR(20) NOT NULL DEFAULT '',
  sendarea VARCHAR(100) NOT NULL DEFAULT '',
  sendprovince VARCHAR(50) NOT NULL DEFAULT '',
  sendcity VARCHAR(50) NOT NULL DEFAULT '',
  senddistrict VARCHAR(50) NOT NULL DEFAULT '',
  sendaddress VARCHAR(255) NOT NULL DEFAULT '',
  images VARCHAR(255) NOT NULL DEFAULT '',
  addtime INT NOT NULL DEFAULT 0,
  addIP VARCHAR(50) NOT NULL DEFAULT '',
  status INT NOT NULL DEFAULT 0,
  auditing INT NOT NULL DEFAULT 0,
  auditingtime INT NOT NULL DEFAULT 0,
  remark VARCHAR(255) NOT NULL DEFAULT '',
  PRIMARY KEY (sid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Principal the merchant owes the buyer for an order.
CREATE TABLE IF NOT EXISTS zxjy_transfercash (
  id INT NOT NULL AUTO_INCREMENT,
  buyerid INT NOT NULL DEFAULT 0,
  merchantid INT NULL,
  transferstatus INT NOT NULL DEFAULT 0,
  arrivestatus INT NOT NULL DEFAULT 0,
  addtime INT NOT NULL DEFAULT 0,
  updatetime INT NOT NULL DEFAULT 0,
  usertaskid INT NOT NULL DEFAULT 0,
  money DECIMAL(12,2) NOT NULL DEFAULT 0,
  bankid INT NOT NULL DEFAULT 0,
  truename VARCHAR(50) NULL,
  transferbank VARCHAR(100) NULL,
  transfername VARCHAR(50) NULL,
  ordersn VARCHAR(64) NULL,
  transferimg VARCHAR(255) NULL,
  excelout INT NOT NULL DEFAULT 0,
  PRIMARY KEY (id),
  KEY ix_transfercash_usertask (usertaskid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A review the merchant (sellerid) asks of the buyer (doid) for a user task; iscommission is the
-- amount paid for it; doing 0 published, 2 done, 3 given up.
CREATE TABLE IF NOT EXISTS zxjy_taskevaluate (
  id INT NOT NULL AUTO_INCREMENT,
  usertaskid INT NOT NULL DEFAULT 0,
  sellerid INT NOT NULL DEFAULT 0,
  doid INT NOT NULL DEFAULT 0,
  iscommission DECIMAL(12,2) NOT NULL DEFAULT 0,
  isbyimg TINYINT NOT NULL DEFAULT 0,
  content TEXT NULL,
  imgcontent TEXT NULL,
  doing INT NOT NULL DEFAULT 0,
  addtime INT NOT NULL DEFAULT 0,
  updatetime INT NOT NULL DEFAULT 0,
  PRIMARY KEY (id),
  KEY ix_taskevaluate_usertask (usertaskid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Platform settings, read by id.
CREATE TABLE IF NOT EXISTS zxjy_system (
  id INT NOT NULL AUTO_INCREMENT,
  value VARCHAR(255) NOT NULL DEFAULT '',
  PRIMARY KEY (id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- 82 merchant promoter commission, 83 buyer promoter commission (per finished task),
-- 84 smallest withdrawal, 85 guarantee a buyer keeps after a withdrawal (DanBaoJin).
INSERT IGNORE INTO zxjy_system (id, value) VALUES (82, '0'), (83, '0'), (84, '10'), (85, '0');

-- Only read by the server.
CREATE TABLE IF NOT EXISTS lorbetor_banklist (
  id INT NOT NULL AUTO_INCREMENT,
  userid INT NOT NULL DEFAULT 0,
  truename VARCHAR(50) NOT NULL DEFAULT '',
  phone VARCHAR(20) NOT NULL DEFAULT '',
  bankcatalog INT NOT NULL DEFAULT 0,
  bankaccount VARCHAR(50) NOT NULL DEFAULT '',
  status TINYINT UNSIGNED NOT NULL DEFAULT 0,
  time INT NOT NULL DEFAULT 0,
  bankname VARCHAR(100) NOT NULL DEFAULT '',
  bankaddress VARCHAR(255) NOT NULL DEFAULT '',
  isdefault TINYINT UNSIGNED NOT NULL DEFAULT 0,
  subbranch VARCHAR(100) NOT NULL DEFAULT '',
  PRIMARY KEY (id),
  KEY ix_banklist_user (userid),
  KEY ix_banklist_account (bankaccount)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS lorbetor_bindbuyer (
  id INT NOT NULL AUTO_INCREMENT,
  userid INT NOT NULL DEFAULT 0,
  wangwangid INT NOT NULL DEFAULT 0,
  account_info VARCHAR(255) NOT NULL DEFAULT '',
  addtime INT NOT NULL DEFAULT 0,
  updatetime INT NOT NULL DEFAULT 0,
  sex TINYINT UNSIGNED NOT NULL DEFAULT 0,
  age VARCHAR(20) NOT NULL DEFAULT '',
  region VARCHAR(100) NOT NULL DEFAULT '',
  wkqimg VARCHAR(255) NOT NULL DEFAULT '',
  PRIMARY KEY (id),
  KEY ix_bindbuyer_user (userid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Program.DoNotPayTask_SendMoney reads these names.
CREATE OR REPLACE VIEW lorbetor_usertask AS SELECT * FROM zxjy_usertask;
CREATE OR REPLACE VIEW lorbetor_cashlog AS SELECT * FROM zxjy_cashlog;

-- Screens of the image-upload version
CREATE TABLE IF NOT EXISTS SiteInf (
  site_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  site_name VARCHAR(100) NOT NULL,
  state INT NOT NULL DEFAULT 1
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS ChannelInf (
  channel_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  site_id INT NOT NULL,
  channel_name VARCHAR(100) NOT NULL,
  channel_url VARCHAR(500) NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS FtpServerInf (
  server_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  site_id INT NOT NULL,
  server_name VARCHAR(100) NOT NULL,
  ftp_ip VARCHAR(100) NOT NULL,
  ftp_username VARCHAR(100) NOT NULL,
  ftp_pwd VARCHAR(100) NOT NULL,
  ftp_ftpRoad VARCHAR(255) NOT NULL DEFAULT '',
  last_upload VARCHAR(40) NULL,
  today_upforder INT NOT NULL DEFAULT 0,
  state INT NOT NULL DEFAULT 1
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS TaskInf (
  task_id VARCHAR(20) NOT NULL PRIMARY KEY,
  channel_id INT NOT NULL,
  site_id INT NOT NULL,
  forders INT NOT NULL,
  files INT NOT NULL,
  state INT NOT NULL DEFAULT 0,
  finTime VARCHAR(40) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS ForderInf (
  forder_id VARCHAR(30) NOT NULL PRIMARY KEY,
  forder_road VARCHAR(700) NOT NULL,
  forder_sumpin INT NOT NULL,
  UNIQUE KEY uq_forder_road (forder_road)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS UpDateInf (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  task_id VARCHAR(20) NOT NULL,
  forder_id VARCHAR(30) NOT NULL,
  server_id INT NOT NULL,
  file_exten VARCHAR(10) NOT NULL,
  state INT NOT NULL DEFAULT 0,
  updata_number INT NULL,
  road_url VARCHAR(255) NULL,
  name_rand VARCHAR(40) NULL,
  update_finTime VARCHAR(40) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
