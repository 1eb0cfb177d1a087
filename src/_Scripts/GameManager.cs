/*
 * Runs one player-versus-dealer blackjack table: betting, dealing, the player's hit, stand and
 * double, the dealer drawing to 17, settlement in coins, and a rewarded ad when coins run out.
 * Update polls _currentGameState each frame and starts the matching coroutine for NotStarted,
 * DealersTurn, Win, Lose and Draw; each such coroutine moves the state on before its first yield,
 * so it starts once. Move buttons act only in PlayersTurn, and the transient states lock them out
 * while cards move. Each card lives twice: as a CardObject in _playingDeck or a hand list, and as
 * a spawned child of the deck or hand transforms, drawn in step from the end of both. Coins and
 * the bet are kept by MoneyManager and sounds go through SoundManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using _ScriptableObjects.Card;
using _ScriptableObjects.Deck;

namespace _Scripts
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start to the last GameManager that started.
        /// </summary>
        public static GameManager Instance;
        GameState _currentGameState;
        /// <summary>
        /// Cached hand totals; 0 means not yet scored, which CheckWinConditions reads as Continue.
        /// _dealerPoints stays 0 until Stand or Double reveals the hidden card, and
        /// ComputerPlaySequence draws only while it is 1 to 16.
        /// </summary>
        int _playerPoints;
        int _dealerPoints;

        /// <summary>
        /// Set once a double has resolved without ending the round; Hit, Stand and a second Double
        /// then do nothing. Cleared in BettingSequence.
        /// </summary>
        bool _isDoubled;

        public DeckObject Deck;
        /// <summary>
        /// Shuffled copy of the deck asset's list; every draw takes its last element, matching the
        /// last child of _deckTransform.
        /// </summary>
        List<CardObject> _playingDeck;
        List<CardObject> _playersHand;
        List<CardObject> _dealersHand;

        [SerializeField] private Text _coinText;
        [SerializeField] private Text _betText;
        [SerializeField] private Text _pointsText;
        [SerializeField] private GameObject _dealerPointsObject;
        [SerializeField] private Text _dealerPointsText;
        [SerializeField] private Transform _deckTransform;
        [SerializeField] private Transform _playerHandTransform;
        [SerializeField] private Transform _dealerHandTransform;
        [SerializeField] private GameObject _cardPrefab;
        /// <summary>
        /// Maps the elapsed fraction of a card move, 0 to 1, onto the Lerp fraction between start
        /// and end.
        /// </summary>
        [SerializeField] private AnimationCurve _cardPlacementCurve;
        /// <summary>
        /// Shown on the dealer's face-down first card.
        /// </summary>
        [SerializeField] private Sprite _cardBackSprite;

        [SerializeField] private GameObject _bettingInterface;
        [SerializeField] private GameObject _notEnoughCoinsInterface;
        [SerializeField] private GameObject _playingInterface;
        [SerializeField] private GameObject _winInterface;
        [SerializeField] private GameObject _loseInterface;
        [SerializeField] private GameObject _drawInterface;

        [SerializeField] private Button _watchAdButton;
        [SerializeField] private Button _setBetButton;

        void Start()
        {
            Instance = this;
            // NotStarted makes the first Update run BettingSequence.
            _currentGameState = GameState.NotStarted;
        }

        void Update()
        {
            // Polled every frame, so each coroutine started here must change the state before it
            // first yields, or a new copy would start next frame. Every other state starts
            // nothing.
            if (_currentGameState == GameState.NotStarted)
                StartCoroutine(BettingSequence());
            else if (_currentGameState == GameState.DealersTurn)
                StartCoroutine(ComputerPlaySequence());
            else if (_currentGameState == GameState.Win)
                StartCoroutine(WinSequence());
            else if (_currentGameState == GameState.Lose)
                StartCoroutine(LoseSequence());
            else if (_currentGameState == GameState.Draw)
                StartCoroutine(DrawSequence());
        }

        public void OnClick_Menu()
        {
            // Same as Quit, including the bet loss when leaving mid-round.
            OnClick_Quit();
        }

        /// <summary>
        /// Leaving mid-round costs the bet. While betting, or once the round has been settled or
        /// ended, nothing is deducted.
        /// </summary>
        public void OnClick_Quit()
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.HitSound);
            // The states that deduct are NotStarted, Starting, PlayersTurn, PlayerIsPlaying,
            // DealersTurn, DealerIsPlaying and EndPlaying.
            if (!(_currentGameState == GameState.Betting || _currentGameState == GameState.Win ||
                  _currentGameState == GameState.Lose || _currentGameState == GameState.Draw ||
                  _currentGameState == GameState.Ended)) 
                MoneyManager.AddCoins(-MoneyManager.GetBet());
            
            print("Quit Tapped");
            // Ended is set first so Update reacts to nothing while the scene load completes.
            _currentGameState = GameState.Ended;
            SceneManager.LoadScene(0);
        }

        public void OnClick_Rematch()
        {
            print("Rematch Tapped");
            // Update starts nothing for Ended, so BettingSequence is started here directly; it
            // resets the deck, hands, totals and panels.
            _currentGameState = GameState.Ended;
            StartCoroutine(BettingSequence());
        }

        public void OnClick_Hit()
        {
            // Only PlayersTurn accepts moves, which refuses taps while a card is in flight or the
            // dealer plays.
            if (_currentGameState != GameState.PlayersTurn) return;
            StartCoroutine(HitSequence());
        }

        public void OnClick_Stand()
        {
            if (_currentGameState != GameState.PlayersTurn) return;
            StartCoroutine(StandSequence());
        }

        public void OnClick_Double()
        {
            if (_currentGameState != GameState.PlayersTurn) return;
            StartCoroutine(DoubleSequence());
        }

        IEnumerator StartGameSequence()
        {
            print("Game is Starting");
            // Starting is ignored by Update and the move buttons while the table is built.
            _currentGameState = GameState.Starting;
            SoundManager.Instance.PlaySound(SoundManager.Instance.StartGameSound);

            // Spawns one card object per card in list order, so the last child of _deckTransform
            // holds the last list element; every draw relies on this match. Each card slides to x
            // + i/11 and z − i/1000, e.g. i = 22 ends 2 units right and 0.022 lower in z, so later
            // cards fan right and sit in front.
            for (var i = 0; i < _playingDeck.Count; i++)
            {
                var newCard = Instantiate(_cardPrefab, _deckTransform.position, Quaternion.identity);
                var newCardScript = newCard.GetComponent<Card>();
                newCardScript.CardObject = _playingDeck[i];
                StartCoroutine(MoveCardSequence(newCard,
                    _deckTransform.position, new Vector3(_deckTransform.position.x + i/11f, _deckTransform.position.y, _deckTransform.position.z - i/1000f), 0.6f));
                // SetParent keeps world position by default, so the position set by the move
                // coroutine's first step stays.
                newCard.transform.SetParent(_deckTransform);
            }

            // 0.7 s outlasts the 0.6 s fan-out before the first card leaves the deck.
            yield return new WaitForSeconds(0.7f);
            GiveCardToPlayer();
            yield return new WaitForSeconds(0.4f);
            // The dealer's first card goes face down with _cardBackSprite; it becomes child 0 of
            // the dealer hand, where Stand and Double flip it.
            GiveCardToDealer(false);
            yield return new WaitForSeconds(0.4f);
            GiveCardToPlayer();
            yield return new WaitForSeconds(0.4f);
            GiveCardToDealer();
            yield return new WaitForSeconds(0.4f);

            // Only _playerPoints is scored during the deal and _dealerPoints is still 0, so a
            // two-card 21 wins at once and anything else passes to the player; two cards cannot
            // exceed 21, as two aces count 12. A dealer 21 is not checked here.
            if (CheckWinConditions() == WinCondition.Win)
            {
                print("User Wins via Blackjack");
                _currentGameState = GameState.Win;
            }
            else
            {
                _currentGameState = GameState.PlayersTurn;
                print("Game Started");
            }
        }

        IEnumerator HitSequence()
        {
            if (!_isDoubled)
            {
                // PlayerIsPlaying blocks further taps until the new card settles.
                _currentGameState = GameState.PlayerIsPlaying;
                SoundManager.Instance.PlaySound(SoundManager.Instance.HitSound);
                GiveCardToPlayer();
                yield return new WaitForSeconds(0.6f);

                // CheckWinConditions is read twice, but no state changes between the calls, so
                // both give the same answer.
                if (CheckWinConditions() == WinCondition.Win)
                {
                    print("User Wins via Blackjack");
                    _currentGameState = GameState.Win;
                }
                else if (CheckWinConditions() == WinCondition.Lose)
                {
                    print("User Loses by Card Points");
                    _currentGameState = GameState.Lose;
                }
                else
                {
                    // No bust and no 21 passes to DealersTurn. If the player has not stood,
                    // _dealerPoints is still 0, so ComputerPlaySequence draws nothing, gets
                    // Continue and returns the turn; e.g. 8 + 5 then a 4 gives 17 and play comes
                    // back to the player.
                    _currentGameState = GameState.DealersTurn;
                }
            }
        }

        IEnumerator StandSequence()
        {
            if (!_isDoubled)
            {
                _currentGameState = GameState.PlayerIsPlaying;
                SoundManager.Instance.PlaySound(SoundManager.Instance.HitSound);
                // Scores both dealer cards, the hidden one included; this nonzero total is what
                // lets ComputerPlaySequence start drawing.
                _dealerPoints = GetDealerPoints();
                _dealerPointsObject.SetActive(true);
                _dealerPointsText.text = string.Empty + _dealerPoints;



                // Child 0 is the face-down first dealer card; giving it its face sprite reveals
                // it.
                var dealerFirstCard = _dealerHandTransform.GetChild(0).gameObject;
                dealerFirstCard.GetComponent<SpriteRenderer>().sprite = dealerFirstCard.GetComponent<Card>().CardObject.Sprite;

                yield return new WaitForSeconds(0.4f);
                _currentGameState = GameState.DealersTurn;
            }
        }

        IEnumerator DoubleSequence()
        {
            // A double needs exactly two cards, no earlier double and coins of at least twice the
            // bet, e.g. bet 30 needs 60 coins; otherwise the tap does nothing and the state stays
            // PlayersTurn.
            if (!_isDoubled && _playersHand.Count == 2 && MoneyManager.GetBet() * 2 <= MoneyManager.GetCoins())
            {
                DoubleBet();
                _currentGameState = GameState.PlayerIsPlaying;
                // Exactly one card is drawn, laid turned 90°.
                GiveLastCardToPlayer();
                yield return new WaitForSeconds(0.6f);

                if (CheckWinConditions() == WinCondition.Win)
                {
                    print("User Wins via Blackjack");
                    _currentGameState = GameState.Win;
                }
                else if (CheckWinConditions() == WinCondition.Lose)
                {
                    print("User Loses by Card Points");
                    _currentGameState = GameState.Lose;
                }
                else
                {
                    // With no 21 and no bust the dealer is revealed as in Stand; the nonzero
                    // _dealerPoints leaves CheckWinConditions no Continue, so the round ends after
                    // the dealer plays.
                    _dealerPoints = GetDealerPoints();
                    _dealerPointsObject.SetActive(true);
                    _dealerPointsText.text = string.Empty + _dealerPoints;



                    var dealerFirstCard = _dealerHandTransform.GetChild(0).gameObject;
                    dealerFirstCard.GetComponent<SpriteRenderer>().sprite =
                        dealerFirstCard.GetComponent<Card>().CardObject.Sprite;

                    _isDoubled = true;
                    _currentGameState = GameState.DealersTurn;
                }
            }
        }

        IEnumerator ComputerPlaySequence()
        {
            // DealerIsPlaying stops Update from starting this again while it runs.
            _currentGameState = GameState.DealerIsPlaying;
            // Draws while the total is 1 to 16 and stands on 17 or more; 0 means the dealer is
            // still hidden and nothing is drawn. E.g. 10 + 6 = 16 draws; a 5 gives 21 and stops.
            while (_dealerPoints > 0 && _dealerPoints <= 16)
            {
                GiveCardToDealer();

                // Rescored after each draw so aces can drop from 11 to 1: ace + 5 = 16 draws, and
                // a 9 then gives 15, not 25.
                _dealerPoints = GetDealerPoints();
                _dealerPointsObject.SetActive(true);
                _dealerPointsText.text = string.Empty + _dealerPoints;

                yield return new WaitForSeconds(0.4f);
            }

            yield return new WaitForSeconds(0.2f);

            // Continue arises only while _dealerPoints is 0, i.e. after a hit, and hands the turn
            // back to the player.
            if (CheckWinConditions() == WinCondition.Continue)
            {
                print("Dealer Played - Game Continues");
                _currentGameState = GameState.PlayersTurn;
            }
            else if (CheckWinConditions() == WinCondition.Win)
            {
                print("Dealer Played - User Wins");
                _currentGameState = GameState.Win;
            }
            else if (CheckWinConditions() == WinCondition.Lose)
            {
                print("Dealer Played - User Loses");
                _currentGameState = GameState.Lose;
            }
            else if (CheckWinConditions() == WinCondition.Draw)
            {
                print("Dealer Played - Draw Game");
                _currentGameState = GameState.Draw;
            }
        }

        /// <summary>
        /// Non-ace points are summed first, then each ace adds 11 if the total, with every
        /// remaining ace at 1, stays at 21 or below, else 1. Example: 10 + ace + ace gives 12, as
        /// 10 + 11 + 1 = 22.
        /// </summary>
        int GetPlayerPoints()
        {
            var points = 0;
            var aceCount = 0;

            foreach (var card in _playersHand)
            {
                // A card counts as an ace when AltPoints is 11; its Points value is then not used.
                if (card.AltPoints == 11)
                {
                    aceCount += 1;
                }
                else
                {
                    points += card.Points;
                }
            }

            for (var i = 0; i < aceCount; i++)
            {
                // The (aceCount − 1 − i) term reserves 1 point for each ace still to be counted,
                // so 11 is taken only if those can all still be 1. E.g. 9 + ace + ace: the first
                // ace sees 9 + 11 + 1 = 21 and takes 11, the second sees 31 and takes 1, total 21.
                if (points + 11 + (aceCount - 1 - i) > 21)
                {
                    points += 1;
                }
                else
                {
                    points += 11;
                }
            }

            return points;
        }

        /// <summary>
        /// Scores _dealersHand with the same ace rule as GetPlayerPoints.
        /// </summary>
        int GetDealerPoints()
        {
            var points = 0;
            var aceCount = 0;

            foreach (var card in _dealersHand)
            {
                if (card.AltPoints == 11)
                {
                    aceCount += 1;
                }
                else
                {
                    points += card.Points;
                }
            }

            for (var i = 0; i < aceCount; i++)
            {
                if (points + 11 + (aceCount - 1 - i) > 21)
                {
                    points += 1;
                }
                else
                {
                    points += 11;
                }
            }

            return points;
        }

        void SetBet(int amount)
        {
            // Shows the bet that MoneyManager.SetBet returns, not amount itself.
            _betText.text = string.Empty + MoneyManager.SetBet(amount);
        }

        void DoubleBet()
        {
            // Repeats the coin check DoubleSequence already made; the text shows the value
            // MoneyManager.DoubleBet returns.
            if (MoneyManager.GetBet() * 2 <= MoneyManager.GetCoins())
            {
                var doubleBet = MoneyManager.DoubleBet();
                _betText.text = string.Empty + doubleBet;
            }
        }

        void GiveCardToPlayer()
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.CardMoveSound);
            // The top of the deck is the last child, paired with the last _playingDeck entry
            // removed below; if the two fall out of step, the card shown differs from the card
            // scored.
            var card = _deckTransform.GetChild(_deckTransform.childCount - 1).gameObject;
            card.GetComponent<SpriteRenderer>().sprite = card.GetComponent<Card>().CardObject.Sprite;
            // The card lands at x + count/3 and z − count, count being the cards already in hand:
            // the third card (count 2) sits 0.67 right and 2 lower in z.
            StartCoroutine(
                MoveCardSequence(card, card.transform.position, 
                    new Vector3(_playerHandTransform.position.x + _playersHand.Count / 3f, _playerHandTransform.position.y, _playerHandTransform.position.z - _playersHand.Count), .4f));
            // Reparenting takes the card out of the deck, so the next draw finds the next card as
            // last child. With worldPositionStays false it keeps its local values under the hand,
            // and the running move resets its world position each fixed step.
            card.transform.SetParent(_playerHandTransform, false);
            _playersHand.Add(_playingDeck.ElementAt(_playingDeck.Count-1));
            _playingDeck.RemoveAt(_playingDeck.Count - 1);
            // The player's total is refreshed on every draw; dealer draws leave _dealerPoints to
            // the caller.
            _playerPoints = GetPlayerPoints();
            _pointsText.text = string.Empty + _playerPoints;
        }
        
        /// <summary>
        /// Same draw as GiveCardToPlayer, but moved with MoveLastCardSequence so the card turns 90°
        /// as it lands; only DoubleSequence calls it.
        /// </summary>
        void GiveLastCardToPlayer()
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.CardMoveSound);
            var card = _deckTransform.GetChild(_deckTransform.childCount - 1).gameObject;
            card.GetComponent<SpriteRenderer>().sprite = card.GetComponent<Card>().CardObject.Sprite;
            StartCoroutine(
                MoveLastCardSequence(card, card.transform.position, 
                    new Vector3(_playerHandTransform.position.x + _playersHand.Count / 3f, _playerHandTransform.position.y, _playerHandTransform.position.z - _playersHand.Count), .4f));
            card.transform.SetParent(_playerHandTransform, false);
            _playersHand.Add(_playingDeck.ElementAt(_playingDeck.Count-1));
            _playingDeck.RemoveAt(_playingDeck.Count - 1);
            _playerPoints = GetPlayerPoints();
            _pointsText.text = string.Empty + _playerPoints;
        }

        /// <summary>
        /// With isOpen false the card shows _cardBackSprite instead of its face, yet its CardObject
        /// still joins _dealersHand and counts when the total is next computed; _dealerPoints is
        /// not updated here.
        /// </summary>
        void GiveCardToDealer(bool isOpen = true)
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.CardMoveSound);
            var card = _deckTransform.GetChild(_deckTransform.childCount - 1).gameObject;
            card.GetComponent<SpriteRenderer>().sprite = isOpen ? card.GetComponent<Card>().CardObject.Sprite : _cardBackSprite;
            StartCoroutine(
                MoveCardSequence(card, card.transform.position, 
            new Vector3(_dealerHandTransform.position.x + _dealersHand.Count / 3f, _dealerHandTransform.position.y, _dealerHandTransform.position.z - _dealersHand.Count), .4f));
            card.transform.SetParent(_dealerHandTransform, false);
            _dealersHand.Add(_playingDeck.ElementAt(_playingDeck.Count-1));
            _playingDeck.RemoveAt(_playingDeck.Count - 1);
        }

        /// <summary>
        /// Order decides ties: a player bust loses before the dealer is looked at, and a player 21
        /// wins even against a dealer 21. A 0 total, meaning not yet scored, gives Continue. E.g.
        /// player 19 and dealer 23 gives Win; 18 against 18 gives Draw.
        /// </summary>
        WinCondition CheckWinConditions()
        {
            if (_playerPoints == 0) return WinCondition.Continue;

            if (_playerPoints > 21) // Player Too Many Points
                return WinCondition.Lose;

            if (_playerPoints == 21) // Player Win by Blackjack
                return WinCondition.Win;

            if (_dealerPoints == 0) return WinCondition.Continue;

            if (_dealerPoints == 21) // Dealer Win by Blackjack
                return WinCondition.Lose;

            if (_dealerPoints > 21) // Dealer Too Many Points
                return WinCondition.Win;

            if (_playerPoints > _dealerPoints) // Player Beats Dealer
                return WinCondition.Win;

            if (_dealerPoints > _playerPoints) // Dealer Beats Player
                return WinCondition.Lose;

            if (_dealerPoints == _playerPoints) // Dealer and Player Draw
                return WinCondition.Draw;

            return WinCondition.Continue;
        }

        IEnumerator WinSequence()
        {
            // EndPlaying is set before anything else so Update cannot restart this, and Ended, set
            // before the coroutine ends, leaves the table waiting for Rematch or Quit; Draw and
            // Lose follow the same steps.
            _currentGameState = GameState.EndPlaying;
            SoundManager.Instance.PlaySound(SoundManager.Instance.WinSound);
            _bettingInterface.SetActive(false);
            _notEnoughCoinsInterface.SetActive(false);
            _playingInterface.SetActive(false);
            _winInterface.SetActive(true);
            _loseInterface.SetActive(false);
            _drawInterface.SetActive(false);

            // A win adds the bet once to the coins, paying 1 to 1.
            SetNewPoints(WinCondition.Win);
            _currentGameState = GameState.Ended;
            yield break;
        }

        IEnumerator DrawSequence()
        {
            _currentGameState = GameState.EndPlaying;
            SoundManager.Instance.PlaySound(SoundManager.Instance.DrawSound);
            _bettingInterface.SetActive(false);
            _notEnoughCoinsInterface.SetActive(false);
            _playingInterface.SetActive(false);
            _winInterface.SetActive(false);
            _loseInterface.SetActive(false);
            _drawInterface.SetActive(true);

            // A draw leaves coins unchanged; the counter animates from and to the same value.
            SetNewPoints(WinCondition.Draw);
            _currentGameState = GameState.Ended;
            yield break;
        }

        IEnumerator LoseSequence()
        {
            _currentGameState = GameState.EndPlaying;
            SoundManager.Instance.PlaySound(SoundManager.Instance.LoseSound);
            _bettingInterface.SetActive(false);
            _notEnoughCoinsInterface.SetActive(false);
            _playingInterface.SetActive(false);
            _winInterface.SetActive(false);
            _loseInterface.SetActive(true);
            _drawInterface.SetActive(false);
            // The ad button appears only when Advertisement.IsReady reports an ad can be shown.
            _watchAdButton.gameObject.SetActive(Advertisement.IsReady());
            SetNewPoints(WinCondition.Lose);
            _currentGameState = GameState.Ended;
            yield break;
        }

        /// <summary>
        /// Moves in fixed-timestep steps along _cardPlacementCurve, then lands at endPosition, as
        /// the float steps may end short of curve(1).
        /// </summary>
        IEnumerator MoveCardSequence(GameObject card, Vector3 startPosition, Vector3 endPosition, float time)
        {
            var elapsedTime = 0f;

            while (elapsedTime <= time)
            {
                card.transform.position = Vector3.Lerp(startPosition, endPosition, _cardPlacementCurve.Evaluate(elapsedTime / time));
                // Start and end are fixed at call time, so moving the target transform mid-flight
                // does not change the landing point. With a 0.02 s fixed step a 0.4 s move takes
                // about 20 steps.
                elapsedTime += Time.fixedDeltaTime;
                yield return new WaitForFixedUpdate();
            }
            card.transform.position = endPosition;
        }
        
        IEnumerator MoveLastCardSequence(GameObject card, Vector3 startPosition, Vector3 endPosition, float time)
        {
            var elapsedTime = 0f;

            // Each step turns toward 90° past the rotation the card had when the move began.
            var rotationDegrees = new Vector3(0, 0, 90);
            var startRotation = card.transform.rotation;
            var endRotation = startRotation * Quaternion.Euler(rotationDegrees);
            while (elapsedTime <= time)
            {
                card.transform.position = Vector3.Lerp(startPosition, endPosition, _cardPlacementCurve.Evaluate(elapsedTime / time));
                // Rotation follows the raw time fraction while position follows the curve, so the
                // turn is linear even if the slide eases.
                var rotationRate = elapsedTime / time;
                card.transform.rotation = Quaternion.Lerp(startRotation, endRotation, rotationRate);
                elapsedTime += Time.fixedDeltaTime;
                yield return new WaitForFixedUpdate();
            }
            card.transform.position = endPosition;
            // Snaps to the full 90° turn, which the last step may fall short of.
            card.transform.rotation = endRotation;
        }

        void SetNewPoints(WinCondition condition)
        {
            // Coins are read before and after settling so the counter animates the change: with
            // 100 coins and a bet of 20, a win runs 100 to 120, a loss 100 to 80, and a draw stays
            // 100.
            var startingPoints = MoneyManager.GetCoins();
            switch (condition)
            {
                case WinCondition.Win:
                    MoneyManager.AddCoins(MoneyManager.GetBet());
                    break;
                case WinCondition.Lose:
                    MoneyManager.AddCoins(-MoneyManager.GetBet());
                    break;
            }
            var endPoints = MoneyManager.GetCoins();
            StartCoroutine(AnimateScore(startingPoints, endPoints, .4f));
        }

        public void OnClick_ShowAd()
        {
            var showOptions = new ShowOptions();
            showOptions.resultCallback = HandleAdShowResult;
            // The outcome arrives in HandleAdShowResult through resultCallback.
            Advertisement.Show("rewardedVideo", showOptions);
        }

        void HandleAdShowResult(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    var startingPoints = MoneyManager.GetCoins();
                    // Only a finished video grants the fixed 500 coins.
                    MoneyManager.AddCoins(500);
                    var endPoints = MoneyManager.GetCoins();
                    StartCoroutine(AnimateScore(startingPoints, endPoints, .4f));
                    break;
                case ShowResult.Skipped:
                    Debug.LogWarning("Video was skipped - Do NOT reward the player");
                    break;
                case ShowResult.Failed:
                    Debug.LogError("Video failed to show");
                    break;
            }

            // Every outcome, skipped and failed included, starts a new betting round.
            OnClick_Rematch();
        }

        IEnumerator AnimateScore(float startPoints, float endValue, float duration)
        {
            var lerpTime = 0f;

            while (lerpTime < duration)
            {
                // Time advances before sampling, so the first step already moves past the start;
                // the last step reaches t ≥ 1, which Mathf.Lerp clamps, so the text ends on
                // endValue. Floor truncates: 100 to 120 over 0.4 s shows 101 after one 0.02 s
                // step.
                lerpTime += Time.fixedDeltaTime;
                var points = (int)Mathf.Floor(Mathf.Lerp(startPoints, endValue, lerpTime / duration));
                _coinText.text = string.Empty + points;
                yield return new WaitForFixedUpdate();
            }
        }
        
        /// <summary>
        /// Same counter as AnimateScore, written to the bet text.
        /// </summary>
        IEnumerator AnimateBet(float startPoints, float endValue, float duration)
        {
            var lerpTime = 0f;

            while (lerpTime < duration)
            {
                lerpTime += Time.fixedDeltaTime;
                var points = (int)Mathf.Floor(Mathf.Lerp(startPoints, endValue, lerpTime / duration));
                _betText.text = string.Empty + points;
                yield return new WaitForFixedUpdate();
            }
        }

        IEnumerator BettingSequence()
        {
            // Betting keeps Update from restarting this and makes Quit free of charge.
            _currentGameState = GameState.Betting;
            // Zero totals make CheckWinConditions answer Continue until cards are scored.
            _playerPoints = 0;
            _dealerPoints = 0;

            // Shuffle reorders the asset's Cards list in place and returns a copy, so drawing from
            // _playingDeck leaves the asset's list full.
            _playingDeck = Deck.Shuffle();
            _playersHand = new List<CardObject>();
            _dealersHand = new List<CardObject>();

            _pointsText.text = string.Empty + 0;
            _dealerPointsText.text = string.Empty + 0;

            _isDoubled = false;

            _coinText.text = string.Empty + MoneyManager.GetCoins();
            // Clears any bet left from the last round.
            SetBet(0);

            // Destroy is deferred to the end of the frame, so the child lists do not shrink during
            // these loops; the old cards are gone before the next deal, so the next dealer card
            // becomes child 0.
            foreach (Transform card in _deckTransform)
                Destroy(card.gameObject);

            foreach (Transform card in _playerHandTransform)
                Destroy(card.gameObject);

            foreach (Transform card in _dealerHandTransform)
                Destroy(card.gameObject);
            
            _bettingInterface.SetActive(true);
            _notEnoughCoinsInterface.SetActive(false);
            _playingInterface.SetActive(false);
            _winInterface.SetActive(false);
            _loseInterface.SetActive(false);
            _drawInterface.SetActive(false);
            _dealerPointsObject.SetActive(false);

            yield return new WaitForSeconds(.5f);
            
            // With no coins left, OnClick_SetBet shows the not-enough-coins panel when an ad is
            // ready; otherwise it returns and the betting panel stays.
            if (MoneyManager.GetCoins() == 0)
            {
                OnClick_SetBet();
            }
        }

        public void OnClick_AddBet(int amount)
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.ChipSound);
            var currentBet = MoneyManager.GetBet();
            var startingPoints = currentBet;
            // 1 and −1 are reserved: 1 bets all coins and −1 clears the bet. Any other amount
            // applies only if the result stays between 0 and the coins, else the bet is unchanged;
            // e.g. with 50 coins and a bet of 40, adding 25 would give 65 and is ignored.
            if (amount == 1)
            {
                currentBet = MoneyManager.GetCoins();
            }
            else if (amount == -1)
            {
                currentBet = 0;
            }
            else if (currentBet + amount <= MoneyManager.GetCoins() && currentBet + amount >= 0)
            {
                currentBet += amount;
            }

            // SetBet writes the final value at once, then AnimateBet counts from the old bet to it
            // over 0.4 s.
            SetBet(currentBet);
            StartCoroutine(AnimateBet(startingPoints, currentBet, .4f));
        }

        public void OnClick_SetBet()
        {
            // Checks run in order: no coins with an ad ready shows the not-enough-coins panel; no
            // coins without one, a zero bet, or a bet above the coins leave the betting panel as
            // it is. Otherwise the playing panel shows and StartGameSequence deals.
            if (MoneyManager.GetCoins() == 0 && Advertisement.IsReady())
            {
                _bettingInterface.SetActive(false);
                _notEnoughCoinsInterface.SetActive(true);
                _playingInterface.SetActive(false);
                _winInterface.SetActive(false);
                _loseInterface.SetActive(false);
                _drawInterface.SetActive(false);
                _dealerPointsObject.SetActive(false);
                return;
            }

            if (MoneyManager.GetCoins() == 0)
                return;

            if (MoneyManager.GetBet() == 0)
                return;

            if (MoneyManager.GetBet() > MoneyManager.GetCoins())
                return;

            _bettingInterface.SetActive(false);
            _notEnoughCoinsInterface.SetActive(false);
            _playingInterface.SetActive(true);
            _winInterface.SetActive(false);
            _loseInterface.SetActive(false);
            _drawInterface.SetActive(false);
            _dealerPointsObject.SetActive(false);
            StartCoroutine(StartGameSequence());
        }

        /// <summary>
        /// Starting, PlayerIsPlaying, DealerIsPlaying and EndPlaying cover a running coroutine;
        /// Ended waits for Rematch or Quit.
        /// </summary>
        enum GameState
        {
            NotStarted,
            Betting,
            Starting,
            PlayersTurn,
            PlayerIsPlaying,
            DealersTurn,
            DealerIsPlaying,
            Win,
            Lose,
            Draw,
            EndPlaying,
            Ended,
        }

        /// <summary>
        /// Outcome from the player's side; Continue means the round is not decided yet.
        /// </summary>
        enum WinCondition
        {
            Win,
            Lose,
            Draw,
            Continue,
        }
    }
}
