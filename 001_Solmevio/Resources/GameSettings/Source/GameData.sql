-- Game content database (slot 0 of DbConfig, opened as GameData.dat).
-- Rebuild GameData.bytes from this file with build_db.sh.
-- Lokaki ids: world names 1001-1002, world descriptions 1011-1012, theme names 1101-1112 ("long;short"),
-- minigame names come from MinigameSettings.xml (LokakiName).
CREATE TABLE world (id INTEGER PRIMARY KEY AUTOINCREMENT, namelok INTEGER, descriptionlok INTEGER, priority INTEGER, difficult INTEGER, collection_id INTEGER, special INTEGER);
CREATE TABLE mission (id INTEGER PRIMARY KEY AUTOINCREMENT, world_id INTEGER, reward_type TEXT, quantity INTEGER, mission_type TEXT, priority INTEGER, enabled INTEGER, reward TEXT, mission_index INTEGER, theme_id INTEGER);
-- Theme ids run 1..N in row order (the code indexes theme lists by id - 1).
CREATE TABLE theme (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, description TEXT, jsondata TEXT);
CREATE TABLE missiontheme (id INTEGER PRIMARY KEY AUTOINCREMENT, theme_id INTEGER, mission_id INTEGER);
CREATE TABLE worldtheme (id INTEGER PRIMARY KEY AUTOINCREMENT, theme_id INTEGER, world_id INTEGER);
CREATE INDEX mission_world ON mission (world_id);
CREATE INDEX missiontheme_mission ON missiontheme (mission_id);
CREATE INDEX worldtheme_world ON worldtheme (world_id);
BEGIN;

-- Worlds: the mission difficulty is the world's difficult (1 or 2); difficult <= 0 would mean "coming soon".
INSERT INTO world VALUES (1, 1001, 1011, 1, 1, 0, 0);
INSERT INTO world VALUES (2, 1002, 1012, 2, 2, 0, 0);

-- Themes: totalquestion counts the questions of QuestionData_EN per difficulty; "0" is the count over
-- all difficulties, as ModelFactoryUtility.GetTotalQuestion counts difficulty 0.
INSERT INTO theme VALUES (1, 'Sprints', '1101;1102', '{"totalquestion":{"0":24,"1":6,"2":6,"3":6,"4":6,"5":0}}');
INSERT INTO theme VALUES (2, 'Field', '1103;1104', '{"totalquestion":{"0":24,"1":6,"2":6,"3":6,"4":6,"5":0}}');
INSERT INTO theme VALUES (3, 'Olympics', '1105;1106', '{"totalquestion":{"0":24,"1":6,"2":6,"3":6,"4":6,"5":0}}');
INSERT INTO theme VALUES (4, 'Football', '1107;1108', '{"totalquestion":{"0":24,"1":6,"2":6,"3":6,"4":6,"5":0}}');
INSERT INTO theme VALUES (5, 'Basketball', '1109;1110', '{"totalquestion":{"0":24,"1":6,"2":6,"3":6,"4":6,"5":0}}');
INSERT INTO theme VALUES (6, 'Tennis', '1111;1112', '{"totalquestion":{"0":24,"1":6,"2":6,"3":6,"4":6,"5":0}}');
-- Minigame themes: the MG_ prefix marks a minigame; they have no questions.
INSERT INTO theme VALUES (7, 'MG_Race', '1201', '{"totalquestion":{"0":0,"1":0,"2":0,"3":0,"4":0,"5":0}}');
INSERT INTO theme VALUES (8, 'MG_Hurdle', '1211', '{"totalquestion":{"0":0,"1":0,"2":0,"3":0,"4":0,"5":0}}');
INSERT INTO theme VALUES (9, 'MG_HighJump', '1221', '{"totalquestion":{"0":0,"1":0,"2":0,"3":0,"4":0,"5":0}}');
INSERT INTO theme VALUES (10, 'MG_LongJump', '1231', '{"totalquestion":{"0":0,"1":0,"2":0,"3":0,"4":0,"5":0}}');
INSERT INTO theme VALUES (11, 'MG_JavelinThrow', '1241', '{"totalquestion":{"0":0,"1":0,"2":0,"3":0,"4":0,"5":0}}');

-- Quiz themes of each world (Multi, Random and Choice missions draw from these).
INSERT INTO worldtheme VALUES (1, 1, 1);
INSERT INTO worldtheme VALUES (2, 2, 1);
INSERT INTO worldtheme VALUES (3, 3, 1);
INSERT INTO worldtheme VALUES (4, 4, 1);
INSERT INTO worldtheme VALUES (5, 3, 2);
INSERT INTO worldtheme VALUES (6, 4, 2);
INSERT INTO worldtheme VALUES (7, 5, 2);
INSERT INTO worldtheme VALUES (8, 6, 2);

-- Missions, in play order (the code reads them without ORDER BY, so row order is mission order).
-- reward_type is an ITEM_TYPE name, reward the reward's name (a POWER_UP name for PowerUp),
-- mission_type a MISSION_TYPE name; theme_id is used by Single missions only.
INSERT INTO mission VALUES (1, 1, 'Coin', 50, 'Single', 1, 1, 'Coin', 0, 1);
INSERT INTO mission VALUES (2, 1, 'PowerUp', 1, 'Random', 2, 1, 'Skip', 1, 0);
INSERT INTO mission VALUES (3, 1, 'Coin', 50, 'Single', 3, 1, 'Coin', 2, 7);
INSERT INTO mission VALUES (4, 1, 'Energy', 1, 'Choice', 4, 1, 'Energy', 3, 0);
INSERT INTO mission VALUES (5, 1, 'Coin', 100, 'Multi', 5, 1, 'Coin', 4, 0);
INSERT INTO mission VALUES (6, 2, 'Coin', 75, 'Choice', 1, 1, 'Coin', 0, 0);
INSERT INTO mission VALUES (7, 2, 'PowerUp', 1, 'RandomMinigame', 2, 1, 'Tip', 1, 0);
INSERT INTO mission VALUES (8, 2, 'Coin', 75, 'Single', 3, 1, 'Coin', 2, 5);
INSERT INTO mission VALUES (9, 2, 'PowerUp', 1, 'ChoiceMinigame', 4, 1, 'Eliminate', 3, 0);
INSERT INTO mission VALUES (10, 2, 'Coin', 150, 'Multi', 5, 1, 'Coin', 4, 0);

-- Themes of each mission.
INSERT INTO missiontheme VALUES (1, 1, 1);
INSERT INTO missiontheme VALUES (2, 7, 3);
INSERT INTO missiontheme VALUES (3, 1, 5);
INSERT INTO missiontheme VALUES (4, 2, 5);
INSERT INTO missiontheme VALUES (5, 3, 5);
INSERT INTO missiontheme VALUES (6, 4, 5);
INSERT INTO missiontheme VALUES (7, 5, 8);
INSERT INTO missiontheme VALUES (8, 3, 10);
INSERT INTO missiontheme VALUES (9, 4, 10);
INSERT INTO missiontheme VALUES (10, 5, 10);
INSERT INTO missiontheme VALUES (11, 6, 10);

COMMIT;
