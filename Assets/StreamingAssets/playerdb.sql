CREATE TABLE upgrade (itemId TEXT, level INTEGER, found INTEGER);
INSERT INTO upgrade VALUES
('fist',1,1),('hand',1,1),('body',1,1),('lefthand',1,1),('head',1,1),('dagger_wooden',1,1),('bow_wooden',1,0),('crossbow_wooden',1,0),('shotgun_iron',1,0),
('axe_wooden',1,0),('pickaxe_stone',1,1),('armor_leather',1,0),('shield_wooden',1,1),('helmet_leather',1,0),
('potion_hp',1,1),('bomb',1,1);
CREATE TABLE stageHistory (stageNumber INTEGER, complete INTEGER);
INSERT INTO stageHistory VALUES (1,0),(2,0);
CREATE TABLE enemyHistory (enemyId TEXT, killed INTEGER);
INSERT INTO enemyHistory VALUES ('slime',0),('archer',0),('golem',0);
CREATE TABLE dbpatch (patchId INTEGER, query TEXT, patched INTEGER);
