/*
 * Links a spawned card object to its card asset and a back sprite.
 */
using UnityEngine;
using _ScriptableObjects.Card;

namespace _Scripts
{
    public class Card : MonoBehaviour
    {
        public CardObject CardObject;
        public Sprite CardBackSprite;
    }
}
