/*
 * Deck asset of card assets; Shuffle reorders the list in place and returns a copy, so draws from
 * the copy leave the asset's list intact.
 */
using System.Collections.Generic;
using UnityEngine;
using _ScriptableObjects.Card;

namespace _ScriptableObjects.Deck
{
    [CreateAssetMenu(fileName = "Deck", menuName = "Deck", order = 1)]
    public class DeckObject : ScriptableObject
    {
        public List<CardObject> Cards;

        public List<CardObject> Shuffle()
        {
            var shuffleCards = new List<CardObject>();
            // Fisher–Yates: swaps slot i−1 with a random slot below i, as the integer Random.Range
            // excludes its upper bound.
            for (var i = Cards.Count; i > 1; i--)
            {
                var index = Random.Range(0, i);
                var temp = Cards[i - 1];
                Cards[i - 1] = Cards[index];
                Cards[index] = temp;
            }

            foreach (var card in Cards) shuffleCards.Add(card);

            return shuffleCards;
        }
    }
}
