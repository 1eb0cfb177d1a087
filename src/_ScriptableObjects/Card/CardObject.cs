/*
 * Card asset with a suit, a value, Points and AltPoints, and a face sprite; GameManager scores a
 * card as an ace when AltPoints is 11.
 */
using UnityEngine;

namespace _ScriptableObjects.Card
{
    [CreateAssetMenu(fileName = "Card", menuName = "Card", order = 1)]
    public class CardObject : ScriptableObject
    {
        public enum CardClass
        {
            Hearts,
            Spades,
            Diamonds,
            Clubs,
        }
        
        public CardClass CurrentCardClass;
        
        public int Value;
        public int Points;
        public int AltPoints;
        
        public Sprite Sprite;
    }
}
