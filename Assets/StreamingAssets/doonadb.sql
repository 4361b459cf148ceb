CREATE TABLE color (colorId TEXT, red INTEGER, green INTEGER, blue INTEGER, alpha INTEGER);
INSERT INTO color VALUES
('field',146,204,61,255),('field_light',255,244,214,255),('unique',178,0,255,255);

CREATE TABLE stage (actNumber INTEGER, stageNumber INTEGER, nextStageNumber INTEGER, name TEXT, description TEXT, difficulty INTEGER, enemyCount INTEGER, theme TEXT, mapWidth INTEGER, mapHeight INTEGER, stageType TEXT, boss TEXT);
INSERT INTO stage VALUES
(1,1,2,'stage_1','',1,2,'field',10,20,'normal','slime'),
(1,2,0,'stage_2','',2,1,'field',10,10,'boss','golem'),
(1,-1,0,'sc_stage_town','',0,0,'field',10,10,'town',''),
(1,-100,0,'ui_tutorial','',0,0,'field',10,10,'tutorial','');

CREATE TABLE stage_item (stageNumber INTEGER, itemId TEXT, frequency INTEGER);
INSERT INTO stage_item VALUES (1,'coin_yellow',5),(1,'potion_hp',2),(1,'bomb',1),(2,'coin_yellow',5),(2,'heart',1);
CREATE TABLE stage_rock (stageNumber INTEGER, itemId TEXT, frequency INTEGER);
INSERT INTO stage_rock VALUES (1,'rock_stone',1),(2,'rock_stone',1);
CREATE TABLE stage_enemy (stageNumber INTEGER, enemyId TEXT, frequency INTEGER);
INSERT INTO stage_enemy VALUES (1,'slime',3),(1,'archer',1),(2,'slime',1);

CREATE TABLE character (characterId TEXT, characterName TEXT, characterDesc TEXT, hp INTEGER, attack INTEGER, startWeaponId TEXT, startToolId TEXT);
INSERT INTO character VALUES ('zentabex','Zentabex','',6,1,'dagger_wooden','axe_wooden');

CREATE TABLE theme (themeName TEXT, themeColor TEXT, lightColor TEXT, intensity REAL, lacunarity REAL);
INSERT INTO theme VALUES ('field','field','field_light',1.0,2.0);
CREATE TABLE theme_block (themeName TEXT, tileId INTEGER, blockName TEXT);
INSERT INTO theme_block VALUES
('field',1,'ground'),('field',7,'cracktile'),('field',8,'cracktilestone'),('field',10,'water'),('field',17,'wall');

CREATE TABLE item (itemId TEXT, itemType TEXT, itemQuality TEXT, "order" INTEGER, itemName TEXT, itemDesc TEXT, itemImage TEXT, quantity INTEGER, value INTEGER, minDifficulty INTEGER, maxDifficulty INTEGER, price INTEGER, maxLevel INTEGER, durability INTEGER, materialType TEXT, potionType TEXT, toolType TEXT, weaponType TEXT, isMultipleHit INTEGER, isPiercing INTEGER, isReloadingType INTEGER, isKnockBack INTEGER, capacity INTEGER, projectileRange INTEGER);
INSERT INTO item VALUES
('fist','weapon','normal',-1,'Fist','','fist',1,0,-1,-1,0,1,1,'','','','fist',0,0,0,0,0,0),
('hand','tool','normal',-1,'Hand','','hand',1,0,-1,-1,0,1,1,'','','hand','',0,0,0,0,0,0),
('body','armor','normal',-1,'Body','','body',1,0,-1,-1,0,1,1,'','','','',0,0,0,0,0,0),
('lefthand','shield','normal',-1,'Left hand','','lefthand',1,0,-1,-1,0,1,1,'','','','',0,0,0,0,0,0),
('head','helmet','normal',-1,'Head','','head',1,0,-1,-1,0,1,1,'','','','',0,0,0,0,0,0),
('dagger_wooden','weapon','normal',1,'Wooden dagger','','dagger_wooden',1,0,1,10,10,5,10,'','','','dagger',0,0,0,0,0,0),
('bow_wooden','weapon','rare',2,'Wooden bow','','bow_wooden',1,0,1,10,20,2,8,'','','','bow',0,0,1,0,3,4),
('crossbow_wooden','weapon','rare',3,'Wooden crossbow','','crossbow_wooden',1,0,6,10,30,2,8,'','','','crossbow',0,0,1,0,2,5),
('shotgun_iron','weapon','unique',4,'Iron shotgun','','shotgun_iron',1,0,6,10,40,2,8,'','','','shotgun',1,0,1,0,2,3),
('axe_wooden','tool','normal',1,'Wooden axe','','axe_wooden',1,0,1,10,10,2,10,'','','axe','',0,0,0,0,0,0),
('pickaxe_stone','tool','normal',2,'Stone pickaxe','','pickaxe_stone',1,0,1,10,15,2,10,'','','pickaxe','',0,0,0,0,0,0),
('armor_leather','armor','normal',1,'Leather armor','','armor_leather',1,0,1,10,15,2,10,'','','','',0,0,0,0,0,0),
('shield_wooden','shield','normal',1,'Wooden shield','','shield_wooden',1,0,1,10,15,2,10,'','','','',0,0,0,0,0,0),
('helmet_leather','helmet','unique',1,'Leather helmet','','helmet_leather',1,0,1,10,15,2,10,'','','','',0,0,0,0,0,0),
('potion_hp','potion','normal',1,'HP potion','','potion_hp',1,2,1,10,5,1,0,'','hp','','',0,0,0,0,0,0),
('bomb','bomb','normal',2,'Bomb','','bomb',1,0,1,10,5,1,0,'','','','',0,0,0,0,0,0),
('lumber','material','normal',1,'Lumber','','lumber',1,0,-1,-1,0,1,0,'lumber','','','',0,0,0,0,0,0),
('treebranch','material','normal',2,'Tree branch','','treebranch',1,0,-1,-1,0,1,0,'lumber','','','',0,0,0,0,0,0),
('ore_stone','material','normal',3,'Stone','','ore_stone',1,0,-1,-1,0,1,0,'ore','','','',0,0,0,0,0,0),
('gem','material','rare',4,'Gem','','gem',1,0,-1,-1,0,1,0,'gem','','','',0,0,0,0,0,0),
('mushroom','material','normal',5,'Mushroom','','mushroom',1,0,-1,-1,0,1,0,'food','','','',0,0,0,0,0,0),
('coin_yellow','coin','normal',1,'Coin','','coin_yellow',1,1,-1,-1,0,1,0,'','','','',0,0,0,0,0,0),
('heart','heart','normal',1,'Heart','','heart',1,2,-1,-1,0,1,0,'','','','',0,0,0,0,0,0);

CREATE TABLE item_material (itemId TEXT, materialId TEXT, quantity INTEGER);
INSERT INTO item_material VALUES
('dagger_wooden','lumber',2),('bow_wooden','lumber',1),('bow_wooden','treebranch',1),('axe_wooden','lumber',1),
('pickaxe_stone','lumber',1),('pickaxe_stone','ore_stone',1),('shield_wooden','lumber',2),
('potion_hp','mushroom',1),('bomb','ore_stone',2);

CREATE TABLE item_stats (itemId TEXT, level INTEGER, attack INTEGER, attackSpeed TEXT, efficiency INTEGER, defense INTEGER, capacity INTEGER, durability INTEGER, hp INTEGER, upgradeCost INTEGER);
INSERT INTO item_stats VALUES
('fist',1,1,'normal',0,0,0,1,0,0),('hand',1,0,'normal',1,0,0,1,0,0),('body',1,0,'normal',0,0,0,1,0,0),
('lefthand',1,0,'normal',0,0,0,1,0,0),('head',1,0,'normal',0,0,0,1,0,0),
('dagger_wooden',1,2,'fast',0,0,0,10,0,10),('dagger_wooden',2,3,'fast',0,0,0,12,0,20),('dagger_wooden',3,4,'fast',0,0,0,14,0,30),
('dagger_wooden',4,5,'veryfast',0,0,0,16,0,40),('dagger_wooden',5,6,'veryfast',0,0,0,18,0,0),
('bow_wooden',1,2,'normal',0,0,3,8,0,20),('bow_wooden',2,3,'normal',0,0,3,10,0,0),
('crossbow_wooden',1,3,'slow',0,0,2,8,0,30),('crossbow_wooden',2,4,'slow',0,0,2,10,0,0),
('shotgun_iron',1,2,'slow',0,0,2,8,0,40),('shotgun_iron',2,3,'slow',0,0,2,10,0,0),
('axe_wooden',1,1,'slow',2,0,0,10,0,10),('axe_wooden',2,1,'slow',3,0,0,12,0,0),
('pickaxe_stone',1,1,'slow',2,0,0,10,0,10),('pickaxe_stone',2,1,'slow',3,0,0,12,0,0),
('armor_leather',1,0,'normal',0,1,0,10,0,10),('armor_leather',2,0,'normal',0,2,0,12,2,0),
('shield_wooden',1,0,'normal',0,1,0,10,0,10),('shield_wooden',2,1,'normal',0,2,0,12,0,0),
('helmet_leather',1,0,'normal',0,1,0,10,0,10),('helmet_leather',2,0,'normal',0,2,0,12,0,0);

CREATE TABLE thing (thingId TEXT, thingType TEXT, rewardRatio INTEGER);
INSERT INTO thing VALUES
('shrine','shrine',0),('tree_field','tree',0),('rock_stone','rock',0),('box_type1','box',50),('chest_wooden','chest',100),
('door_wooden','door',0),('gate_stone','door',0),('sign_wooden','sign',0),('npc_alec','npc',0),('npc_elder','npc',0),
('npc_talker','npc',0),('trap_basic','trap',0),('event','doonaevent',0),('deco_stump','decoration',0);
CREATE TABLE thing_reward (thingId TEXT, itemId TEXT, frequency INTEGER);
INSERT INTO thing_reward VALUES
('box_type1','coin_yellow',3),('box_type1','potion_hp',1),('chest_wooden','bow_wooden',1),('chest_wooden','shield_wooden',1),
('chest_wooden','armor_leather',1),('chest_wooden','helmet_leather',1),('chest_wooden','pickaxe_stone',1);

CREATE TABLE enemy ("order" INTEGER, enemyId TEXT, enemyName TEXT, attack INTEGER, defense INTEGER, hp INTEGER, exp INTEGER, sight INTEGER, rewardRatio INTEGER, attackType TEXT, movementType TEXT, rotationType TEXT, weaponType TEXT, isFloating INTEGER, isKnockBackable INTEGER, isKnockBackAttack INTEGER, hasDirection INTEGER, hasShield INTEGER);
INSERT INTO enemy VALUES
(1,'slime','Slime',1,0,2,1,5,50,'melee','trace','turnandmove','fist',0,1,0,0,0),
(2,'archer','Archer',1,0,2,2,6,50,'missile','trace','turnthenmove','bow',0,1,0,1,0),
(3,'golem','Golem',2,1,6,5,6,100,'melee','trace','turnthenmove','longsword',0,0,1,1,0);
CREATE TABLE enemy_reward (enemyId TEXT, itemId TEXT, frequency INTEGER);
INSERT INTO enemy_reward VALUES
('slime','coin_yellow',3),('slime','mushroom',1),('archer','treebranch',1),('archer','coin_yellow',1),('golem','heart',1);

CREATE TABLE dbpatch (patchId INTEGER, query TEXT);
INSERT INTO dbpatch VALUES (1,'update upgrade set found=1 where itemId=''axe_wooden''');

CREATE TABLE translate (key TEXT, english TEXT, korean TEXT, japanese TEXT);
INSERT INTO translate (key, english) VALUES
('ui_attack','Attack'),('ui_efficiency','Efficiency'),('ui_defense','Defense'),('ui_hp','HP'),('ui_durability','Durability'),
('ui_knockback','Knockback'),('ui_critical','Critical'),('ui_block','Block'),('ui_coin','Coin'),
('ui_combo_2','Combo x2'),('ui_combo_3','Combo x3'),('ui_combo_4','Combo x4'),('ui_combo_5','Combo x5'),('ui_combo_6','Combo x6'),
('ui_combo_7','Combo x7'),('ui_combo_8','Combo x8'),('ui_combo_9','Combo x9'),('ui_combo_10','Combo x10'),
('ui_stage','Stage'),('ui_act','Act'),('ui_zentabex','Zentabex'),('ui_cleargame','Game clear'),('ui_best','Best'),('ui_start','Start'),
('ui_endrun','End run'),('ui_tutorial','Tutorial'),('ui_town','Town'),('ui_msg_normal','Normal difficulty'),
('ui_msg_nightmare','Nightmare difficulty'),('ui_msg_hell','Hell difficulty'),('ui_highestlevel','Highest level'),
('ui_unlockmessage','{0} unlocked'),('ui_on','On'),('ui_off','Off'),('ui_quality_status_low','Low'),('ui_quality_status_high','High'),
('ui_control_swipe1','Swipe 1'),('ui_control_swipe2','Swipe 2'),('ui_control_dpad','D-pad'),
('ui_weapon','Weapon'),('ui_tool','Tool'),('ui_armor','Armor'),('ui_helmet','Helmet'),('ui_shield','Shield'),('ui_potion','Potion'),
('ui_bomb','Bomb'),('ui_material','Material'),('ui_heart','Heart'),
('ui_extremefast','Extremely fast'),('ui_veryfast','Very fast'),('ui_fast','Fast'),('ui_normal','Normal'),('ui_slow','Slow'),('ui_veryslow','Very slow'),
('sc_stage_town','Town'),('sc_player_notenoughcoin','Not enough coins'),('sc_box_msg1','Too hard to break'),
('sc_alec','Alec'),('sc_alec_msg1','Nothing to repair'),('sc_alec_msg2','Repaired for {0} coins'),('sc_alec_msg3','You need more coins'),
('sc_elder','Elder'),('sc_elder_msg1','Take this potion'),('sc_elder_msg2','Good luck'),
('sc_talker','Villager'),('sc_talker_msg1','The boss waits beyond the gate'),('sc_talker_msg2','Hello again'),
('sc_sign_title','Sign'),('sc_sign_msg1','Swipe to move, bump to act'),
('quest_enemy','Defeat {0} enemies'),('quest_coin','Collect {0} coins'),('quest_tree','Cut {0} trees'),('quest_rock','Break {0} rocks'),
('quest_box','Break {0} boxes'),('quest_craft','Craft {0} item'),('quest_stage','Clear {0} stages'),
('quest_shrine','Pray at {0} shrines'),('quest_boss','Defeat {0} boss'),
('fist','Fist'),('hand','Hand'),('body','Body'),('lefthand','Left hand'),('head','Head'),('dagger_wooden','Wooden dagger'),
('bow_wooden','Wooden bow'),('crossbow_wooden','Wooden crossbow'),('shotgun_iron','Iron shotgun'),('axe_wooden','Wooden axe'),('pickaxe_stone','Stone pickaxe'),('armor_leather','Leather armor'),
('shield_wooden','Wooden shield'),('helmet_leather','Leather helmet'),('potion_hp','HP potion'),('bomb','Bomb'),('lumber','Lumber'),
('treebranch','Tree branch'),('ore_stone','Stone'),('gem','Gem'),('mushroom','Mushroom'),('coin_yellow','Coin'),('heart','Heart');
UPDATE translate SET korean = '[ko] ' || english, japanese = '[ja] ' || english;
