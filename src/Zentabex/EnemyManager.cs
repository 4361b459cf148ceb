/*
 * Spawns enemies on map cells, scales their health and attack by difficulty, rolls an optional
 * item drop, and stores each enemy in spawnedEnemyList. The two AttackOnGrids overloads scan that
 * list for every attacked cell to apply damage. EnemyKilled raises a combo counter. LateUpdate
 * shows the multi-kill message in the same frame, and Update waits until decisionTime passes with
 * no further kill before paying combo score and possibly an achievement. Boss deaths arrive
 * through the OnDeath event subscribed at spawn. UpdateEnemyHistory keeps the highest difficulty
 * each enemy was met on.
 */
using UnityEngine;
using System; 
using System.Collections.Generic;

namespace Zentabex{
	public class EnemyManager : MonoBehaviour{
		private PlayManager _pm;
		/// <summary>
		/// Falls back to GetComponent when read before Awake has run, so early callers still get
		/// the PlayManager.
		/// </summary>
		private PlayManager pm{
			get{
				if(_pm == null){
					_pm = GetComponent<PlayManager>();
				}
				return _pm;
			}
		}

		/// <summary>
		/// Attack loops skip null entries, because a destroyed enemy compares equal to null under
		/// Unity's overloaded equality.
		/// </summary>
		public List<Enemy> spawnedEnemyList = new List<Enemy>();
		
		/// <summary>
		/// Shared generator used for reward rolls; critical hits use UnityEngine.Random instead.
		/// </summary>
		private System.Random prng{
			get{
				return GameManager.Instance.prng;
			}
		}

		#region Timer
		/// <summary>
		/// Deadline in real seconds after which an open combo is settled.
		/// </summary>
		float decisionTime;
		#endregion

		void Awake(){
			_pm = GetComponent<PlayManager>();
		}

		/// <summary>
		/// isCombo keeps the combo window open until Update settles it; isComboing is a one-frame
		/// flag that LateUpdate consumes to show the message.
		/// </summary>
		bool isCombo = false;
		bool isComboing = false;
		int comboCount = 0;
		[Header("Combo")]
	    float decisionStep = 3.0f;
		void Update(){
			// realtimeSinceStartup ignores Time.timeScale, so the window keeps running while the
			// game is slowed or paused.
			if(isCombo == true && Time.realtimeSinceStartup > decisionTime){
				if(comboCount > 1){
					int difficulty = (int)GameManager.Instance.GetGameDifficulty();
					// Score grows with the square of the count, e.g. 4 kills on difficulty 2 give
					// 16 * 2 = 32.
					int addScore = (int)Mathf.Pow(comboCount, 2) * difficulty;
					ScoreManager.Instance.AddScore(addScore, ScoreType.combo);
					pm.pum.UpdateScoreUI(ScoreManager.Instance.GetScore());
					if(comboCount >= 5){
						GPGSManager.Instance.Achievement("YOUR_ACHIEVEMENT_ID", 100f);
					}
				}
				isCombo = false;
				comboCount = 0;
			}

		}

		void LateUpdate(){
			if(isComboing == true){
				if(comboCount > 1){
					// Shake strength scales with the count, e.g. 3 kills shake at 0.03 for 0.2
					// seconds.
					pm.pum.MakeCanvasMessageHud(pm.prm.player.transform, GetMultiKillMessage(comboCount), Color.red, new Vector3(0f, -1.5f, 0f));
					pm.cc.Shake(0.01f * comboCount, 0.2f);
				}
				isComboing = false;
			}
		}
		
		/// <summary>
		/// Only kills from "Player" or "Bomb" count, and each one pushes the deadline to 3 seconds
		/// after itself; a null from throws.
		/// </summary>
		public void EnemyKilled(string from){
			
			if(from.Equals("Player") || from.Equals("Bomb")){
				isCombo = true;
				isComboing = true;
				comboCount++;
				decisionTime = Time.realtimeSinceStartup + decisionStep;
				pm.AddScore(1, ScoreType.kill);
			}
		}

		public void OnEnemyDeath(string message){
			if(message.Equals("boss")){
				SoundManager.Instance.Play("success");
				pm.om.OpenGate();

				pm.AddScore(10, ScoreType.kill);
			}
		}

		/// <summary>
		/// Rebuilds an ObjectProperty from saved data so that a restored enemy keeps its saved
		/// health through the durability override.
		/// </summary>
		public void SpawnEnemy(MapNode grid, SaveEnemyData sed, GameDifficulty gameDifficulty){
			SYNONEX.ObjectProperty op = new SYNONEX.ObjectProperty();
			op.objectId = sed.enemyId;
			op.durability = sed.health;
			if(sed.isBoss){
				op.generalParam1 = "boss";
			}
			SpawnEnemy(grid, op, gameDifficulty);
		}

		public void SpawnEnemy(MapNode grid, SYNONEX.ObjectProperty op, GameDifficulty gameDifficulty){
			// Cells whose terrain value is above 8 are rejected silently, and no enemy is created.
			if(pm.mm.map.terrain[grid.x, grid.y] > 8){
				return;
			}

			Vector3 pos = pm.mm.GetPositionFromMapNode(grid);
            // An objectId missing from the dictionary throws KeyNotFoundException.
            GameObject go = RepositoryManager.Instance.enemyPrefabDictionary[op.objectId];
            GameObject enemyGo = GameObject.Instantiate(go, pos, Quaternion.identity);
            Enemy enemy = enemyGo.GetComponent<Enemy>();
			enemy.OnDeath += OnEnemyDeath;

			// The roll is 0..99, so a rewardRatio of 30 gives a 30% drop chance; a second roll
			// then picks the enemy or the stage table evenly.
			int rewardProb = prng.Next(0, 100);
			bool canReward = rewardProb < enemy.data.rewardRatio;
			string itemId = string.Empty;

			if(canReward){
				int itemSel = prng.Next(0, 100);
				if(itemSel < 50){ //enemy item
					int range = prng.Next(0, enemy.data.maxItemRangeValue);
					itemId = enemy.GetItemIdUsingRangeValue(range);
				}else{ //stage item
					int range = prng.Next(0, pm.currentStageData.maxItemRangeValue);
					itemId = pm.currentStageData.GetItemIdUsingRangeValue(range);
				}
			}

			//enemy setting update using inGame-difficulty
			// Normal keeps base stats, nightmare doubles and hell quadruples health and attack; bosses
			// then get +4, e.g. base 5 on hell gives 24. Any other value leaves stats
			// unscaled and the boss flag unset.
			if(gameDifficulty == GameDifficulty.normal){
				if(op.generalParam1 != null && op.generalParam1.Equals("boss") == true){
					enemy.isBoss = true;
					enemy.startingHealth += 4; //boss extra health
					enemy.health = enemy.startingHealth;
					enemy.MakeHealthHUD(true); //kr: 보스는 무조건 healthHUD 필요함
				}
			}else if(gameDifficulty == GameDifficulty.nightmare){
				enemy.startingHealth = enemy.startingHealth * 2;
				enemy.health = enemy.startingHealth;
				enemy.data.attack = enemy.data.attack * 2;

				if(op.generalParam1 != null && op.generalParam1.Equals("boss") == true){
					enemy.isBoss = true;
					enemy.startingHealth += 4; //boss extra health
					enemy.health = enemy.startingHealth;
					enemy.MakeHealthHUD(true); //kr: 보스는 무조건 healthHUD 필요함
				}
			}else if(gameDifficulty == GameDifficulty.hell){
				enemy.startingHealth = enemy.startingHealth * 4;
				enemy.health = enemy.startingHealth;
				enemy.data.attack = enemy.data.attack * 4;	

				if(op.generalParam1 != null && op.generalParam1.Equals("boss") == true){
					enemy.isBoss = true;
					enemy.startingHealth += 4; //boss extra health
					enemy.health = enemy.startingHealth;

					enemy.MakeHealthHUD(true); //kr: 보스는 무조건 healthHUD 필요함
				}
			}

            //설정 값으로 기초값 변경
			enemy.Init(grid, Direction.Down, pm.prm.player, itemId);

			// A nonzero durability replaces current health while startingHealth stays, so the bar
			// shows a fraction such as 3 of 10.
			if(op.durability != 0){
				enemy.health = op.durability;
                //hud업데이트, 변경된 hp를 체력바에 바로 변경한다 
				if(enemy.startingHealth != enemy.health){
					enemy.MakeHealthHUD(false); //stage의 durability값에 의해 change되면 health바가 필요함.
					enemy.healthHUD.UpdateHealthUI(enemy.health, enemy.startingHealth);
				}
            }
			spawnedEnemyList.Add(enemy);
			pm.mm.map.SetObjectData(grid, MapObjectType.enemy);
			// Enemies are grouped in sectors by map row, e.g. y = 25 goes to sector 2.
			int sectorIndex = grid.y / Map.sectorHeight;
			enemyGo.transform.SetParent(pm.mm.enemySectorList[sectorIndex]);
		}

		/// <summary>
		/// Only "Player" attacks can crit, at 10%, adding half the damage rounded down, e.g. 5
		/// becomes 7.
		/// </summary>
		public void AttackOnGrids(List<MapNode> attackRange, bool isIncludePlayer, int damage, Direction direction, bool isKnockBack, string from){
			//critical(10%)
			bool isCritical = false;
			if(from.Equals("Player")){
				isCritical = UnityEngine.Random.Range(0, 100) < 10;
			}
			
			if(isCritical){
				damage = damage + (int)(damage * 0.5f);
				
				pm.pum.MakeCanvasMessageHud(pm.prm.player.transform, LanguageManager.Instance.GetTranslate("ui_critical"), Color.green, Vector3.zero);
				SoundManager.Instance.Play("critical");
			}

			// Reverse changes the caller's list in place, so a list reused for a second call is
			// processed in its original order again.
			attackRange.Reverse();

			foreach(MapNode node in attackRange){
				// Every node checks every enemy, so a node listed twice hits the same enemy twice.
				foreach(Enemy enemy in spawnedEnemyList){
					if(enemy == null){
						Debug.Log("enemy in enemylist is null!!!!?????");
						continue;
					}
					if(node.x == enemy.mapNode.x && node.y == enemy.mapNode.y){
						enemy.TakeDamage(damage, direction, isKnockBack, from);
					}
				}

				if(isIncludePlayer == true){
					if(node.x == pm.prm.player.mapNode.x && node.y == pm.prm.player.mapNode.y){
						pm.prm.player.TakeDamage(damage, direction, isKnockBack, from);
					}
				}
			}
		}
		/// <summary>
		/// Same as the overload above, except that the knock direction is worked out per target
		/// from origin.
		/// </summary>
		public void AttackOnGrids(List<MapNode> attackRange, bool isIncludePlayer, int damage, MapNode origin, bool isKnockBack, string from){
			//critical(10%)
			bool isCritical = false;
			if(from.Equals("Player")){
				isCritical = UnityEngine.Random.Range(0, 100) < 10;
			}
			
			if(isCritical){
				damage = damage + (int)(damage * 0.5f);
				
				pm.pum.MakeCanvasMessageHud(pm.prm.player.transform, LanguageManager.Instance.GetTranslate("ui_critical"), Color.green, Vector3.zero);
				SoundManager.Instance.Play("critical");
			}

			attackRange.Reverse();

			foreach(MapNode node in attackRange){
				foreach(Enemy enemy in spawnedEnemyList){
					if(enemy == null){
						Debug.Log("enemy in enemylist is null!!!!?????");
						continue;
					}
					if(node.x == enemy.mapNode.x && node.y == enemy.mapNode.y){
						enemy.TakeDamage(damage, GetDamageDirectionFromOrigin(enemy.mapNode, origin), isKnockBack, from);
					}
				}
				
				if(isIncludePlayer == true){
					if(node.x == pm.prm.player.mapNode.x && node.y == pm.prm.player.mapNode.y){
						pm.prm.player.TakeDamage(damage, GetDamageDirectionFromOrigin(pm.prm.player.mapNode, origin), isKnockBack, from);
					}
				}
			}
		}

		/// <summary>
		/// Horizontal wins only when strictly larger, e.g. target (2,5) and origin (4,4) give Left.
		/// Ties go vertical, and a target on the origin gives Up.
		/// </summary>
		private Direction GetDamageDirectionFromOrigin(MapNode target, MapNode origin){
			if(target.x < origin.x){
				int xval = Mathf.Abs(target.x - origin.x);
				int yval = Mathf.Abs(target.y - origin.y);

				if(xval > yval){ //x filtered
					return Direction.Left;
				}else{ //y filtered
					if(target.y > origin.y){
						return Direction.Down;
					}else{
						return Direction.Up;
					}
				}
			}else{
				int xval = Mathf.Abs(target.x - origin.x);
				int yval = Mathf.Abs(target.y - origin.y);
				
				if(xval > yval){ //x filtered
					return Direction.Right;
				}else{ //y filtered
					if(target.y > origin.y){
						return Direction.Down;
					}else{
						return Direction.Up;
					}
				}
			}
		}

		/// <summary>
		/// Unlike the attack loops, a null entry here throws.
		/// </summary>
		public void ContinueGame(){
			for( int i = 0; i < spawnedEnemyList.Count; i++ ){
				Enemy en = spawnedEnemyList[i].GetComponent<Enemy>();
				en.StartThink();
			}
		}
		
		/// <summary>
		/// Counts 2 to 10 use translated text, and others fall back to a count string, e.g. "11
		/// Kill!".
		/// </summary>
		public string GetMultiKillMessage(int value){
			if(value == 2){
				return LanguageManager.Instance.GetTranslate("ui_combo_2");
			}else if(value == 3){
				return LanguageManager.Instance.GetTranslate("ui_combo_3");
			}else if(value == 4){
				return LanguageManager.Instance.GetTranslate("ui_combo_4");
			}else if(value == 5){
				return LanguageManager.Instance.GetTranslate("ui_combo_5");
			}else if(value == 6){
				return LanguageManager.Instance.GetTranslate("ui_combo_6");
			}else if(value == 7){
				return LanguageManager.Instance.GetTranslate("ui_combo_7");
			}else if(value == 8){
				return LanguageManager.Instance.GetTranslate("ui_combo_8");
			}else if(value == 9){
				return LanguageManager.Instance.GetTranslate("ui_combo_9");
			}else if(value == 10){
				return LanguageManager.Instance.GetTranslate("ui_combo_10");
			}
			return value.ToString() + " Kill!";
		}

		/// <summary>
		/// A history of 0 marks an unseen enemy. The record rises only when the current difficulty
		/// is higher, so replays on the same or lower difficulty neither unlock nor play a sound.
		/// </summary>
		public void UpdateEnemyHistory(string enemyId)
		{
			int history = RepositoryManager.Instance.GetEnemyHistory(enemyId);
			int current = (int)GameManager.Instance.GetGameDifficulty();
 
			if(history == 0){
				RepositoryManager.Instance.SetEnemyHistory(enemyId, current);
				pm.pum.UnlockEnemy(enemyId, current);
				SoundManager.Instance.Play("success");
			}else if(current > history){
				RepositoryManager.Instance.SetEnemyHistory(enemyId, current);
				pm.pum.UnlockEnemy(enemyId, current);
				SoundManager.Instance.Play("success");
			}
		}
	}
}
