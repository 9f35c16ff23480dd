-- Stand-in for the clinic's ORCA database (PostgreSQL), for this machine only: the four tables
-- that DL_OrcaData reads, with just the columns its queries name, and sample rows for one
-- clinic (医療機関コード 1234567 in 東京 13) and the month 202611, for both 提出先
-- (1 社保, 2 国保). TBL_RECEDEN holds one record line per row. stubs/start.sh loads it.

CREATE TABLE tbl_syskanri (
    kanricd  varchar(4) NOT NULL,
    kbncd    varchar(8) NOT NULL,
    styukymd varchar(8) NOT NULL,
    edyukymd varchar(8) NOT NULL,
    kanritbl text NOT NULL
);

CREATE TABLE tbl_ptinf (
    ptid     integer PRIMARY KEY,
    name     varchar(50) NOT NULL,
    kananame varchar(50) NOT NULL,
    birthday varchar(8) NOT NULL
);

CREATE TABLE tbl_ptnum (
    ptid  integer PRIMARY KEY,
    ptnum varchar(20) NOT NULL
);

CREATE TABLE tbl_receden (
    sryym        varchar(6) NOT NULL,
    nyugaikbn    varchar(1) NOT NULL,
    ptid         integer NOT NULL,
    receka       varchar(2) NOT NULL,
    teisyutusaki varchar(1) NOT NULL,
    recesyubetu  varchar(4) NOT NULL,
    hknjanum     varchar(8) NOT NULL,
    hojokbn_key  varchar(8) NOT NULL,
    tekstymd     varchar(8) NOT NULL,
    reckbn       varchar(2) NOT NULL,
    rennum       integer NOT NULL,
    creymd       varchar(8) NOT NULL,
    totalten     integer NOT NULL,
    recedata     text NOT NULL,
    sjkbn        varchar(1) NOT NULL
);

-- 1001: 都道府県(2) 点数表(1) 医療機関コード(7), 予備(25), 医療機関名称(60)
INSERT INTO tbl_syskanri VALUES
    ('1001', '*', '20260101', '99999999', '13' || '1' || '1234567' || rpad(' ', 25) || rpad('ベルデ内科クリニック', 60)),
    ('1002', '*', '20260101', '99999999', '0312345678');

INSERT INTO tbl_ptinf VALUES
    (1, '山田　太郎', 'ヤマダ　タロウ', '19600101'),
    (2, '鈴木　花子', 'スズキ　ハナコ', '19851215'),
    (3, '佐藤　一郎', 'サトウ　イチロウ', '19500420');

INSERT INTO tbl_ptnum VALUES (1, '00001'), (2, '00002'), (3, '00003');

INSERT INTO tbl_receden VALUES
    ('202611', '2', 2, '01', '1', '1112', '06132013', '0', '20261105', '1', 1, '20261201', 312, 'RE,9,1112,202611,鈴木　花子,2,4601215,,,,,,,00002,,,,,,,,,', '1'),
    ('202611', '2', 2, '01', '1', '1112', '06132013', '0', '20261105', '1', 2, '20261201', 312, 'HO,06132013,１２３,４５６,1,312,,', '1'),
    ('202611', '2', 2, '01', '1', '1112', '06132013', '0', '20261105', '1', 3, '20261201', 312, 'SY,4660007,20261105,1,,,,', '1'),
    ('202611', '2', 2, '01', '1', '1112', '06132013', '0', '20261105', '1', 4, '20261201', 312, 'SI,11,1,111000110,,288,1,,', '1'),
    ('202611', '2', 1, '01', '1', '1112', '06132013', '0', '20261110', '1', 1, '20261201', 1250, 'RE,7,1112,202611,山田　太郎,1,3350101,,,,,,,00001,,,,,,,,,', '1'),
    ('202611', '2', 1, '01', '1', '1112', '06132013', '0', '20261110', '1', 2, '20261201', 1250, 'HO,06132013,７８９,０１２,2,1250,,', '1'),
    ('202611', '2', 1, '01', '1', '1112', '06132013', '0', '20261110', '1', 3, '20261201', 1250, 'SI,13,1,113001810,,225,1,,', '1'),
    ('202611', '2', 3, '01', '2', '1118', '138016', '0', '20261112', '1', 1, '20261201', 540, 'RE,3,1118,202611,佐藤　一郎,1,3250420,,,,,,,00003,,,,,,,,,', '1'),
    ('202611', '2', 3, '01', '2', '1118', '138016', '0', '20261112', '1', 2, '20261201', 540, 'HO,138016,３４５,６７８,1,540,,', '1');
