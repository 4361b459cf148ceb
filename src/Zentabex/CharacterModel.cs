/*
 * A serializable record for a playable character holds its id, name and description, its starting
 * hp and attack, and the ids of the weapon and tool it begins with. The constructor copies each
 * argument into the field of the same name.
 */
using System;

namespace Zentabex
{
    [Serializable]
    public class CharacterModel
    {
        // info
        public string characterId;
        public string characterName;
        public string characterDesc;

        // state
        public int hp;
        public int attack;

        // custom
        public string startWeaponId;
        /// <summary>
        /// Like startWeaponId, this is an item id string, stored without any check.
        /// </summary>
        public string startToolId;

        // model
        public CharacterModel(string characterId, string characterName, string characterDesc,
                              int hp, int attack, string startWeaponId, string startToolId)
        {
            // info
            this.characterId = characterId;
            this.characterName = characterName;
            this.characterDesc = characterDesc;

            // state
            this.hp = hp;
            this.attack = attack;

            // custom
            this.startWeaponId = startWeaponId;
            this.startToolId = startToolId;
        }
    }
}
