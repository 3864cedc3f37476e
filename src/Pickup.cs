/*
 * A clickable pickup that spins for a fixed lifetime and then asks GameManager to despawn it. init
 * sets the type and sprite. Update freezes both the lifetime and the sparkles while the game is
 * paused. A click routes to coin, cookie or item collection depending on the type.
 */
using System;
using UnityEngine;

public class Pickup : MonoBehaviour 
{

    public enum Type
    {
        Speedy, 
        Halfoff, 
        Slowpoke,
        Takeabreak,
        /// <summary>
        /// LastItem has Takeabreak's value and ends the four item types, so Coins and CDB come
        /// after it.
        /// </summary>
        LastItem = Takeabreak,
        Coins,
        CDB
    }

    #region Constants

    private const float Lifetime = 5f;

    public const int CoinAmount = 1;
    #endregion

    #region Components
    public tk2dSprite sprite;
    public ParticleSystem sparkles;
    #endregion

    #region Members

    private GameManager _gameManager;
    private Type _type;

    private float _percentage;

    #endregion

    #region Methods

    public void init(GameManager gameManager, Type type)
    {
        _gameManager = gameManager;
        _type = type;

        _percentage = 0f;
        string spriteName = string.Empty;
        float scale = 1f;
        switch (type) {
            case Type.Coins: {
                    spriteName = "Coin-Points";
                    break;
                }
            case Type.Speedy: {
                    spriteName = "Speedy";
                    break;
                }
            case Type.Halfoff: {
                    spriteName = "Half-Off";
                    break;
                }
            case Type.Slowpoke: {
                    spriteName = "Slow-Poke";
                    break;
                }
            case Type.Takeabreak: {
                    spriteName = "Take-Break";
                    break;
                }
            case Type.CDB: {
                spriteName = "CDB";
                scale = .6f;
                break;
            }
            // Reached only by a value outside the named members.
            default: {
                    throw new UnityException("Add a case");
                }
        }
        sprite.SetSprite(spriteName);
        sprite.transform.localScale = new Vector3(scale, scale, scale);
    }

    private void Update() {
        if (_gameManager.paused) {
            if (!sparkles.isPaused) {
                sparkles.Pause();
            }
            return;
        }
        else if (sparkles.isPaused) {
            sparkles.Play();
        }

        // percentage goes from 0 to 1 over Lifetime seconds, gaining 0.2 each second.
        _percentage += Time.deltaTime/Lifetime;

        if(_percentage < 1f) {
            // 1800 degrees over the lifetime is five full turns, one per second.
            sprite.transform.rotation = Quaternion.Euler(0f, _percentage * 1800, 0f);
        }
        else {
            _gameManager.despawnPickup(this);
        }
    }

    private void OnClicked() {
        // Clicks are ignored while the game is paused.
        if (_gameManager.paused) {
            return;
        }
        if (_type == Type.Coins) {
            _gameManager.collectCoinPickup(this, CoinAmount);
        }
        else if (_type == Type.CDB) {
            _gameManager.collectCookiePickup(this);
        }
        else {
            Item.Type itemType;
            // Maps the pickup type to the matching Item.Type. Coins and CDB are handled above, so
            // only the four item types are expected here.
            switch (_type) {
                case Type.Speedy:
                    {
                        itemType = Item.Type.Speedy;
                        break;
                    }
                case Type.Halfoff:
                    {
                        itemType = Item.Type.Halfoff;
                        break;
                    }
                case Type.Slowpoke:
                    {
                        itemType = Item.Type.Slowpoke;
                        break;
                    }
                case Type.Takeabreak:
                    {
                        itemType = Item.Type.Takeabreak;
                        break;
                    }
                default:
                    {
                        throw new UnityException("Add a case");
                    }
            }
            _gameManager.collectItemPickup(this, itemType);
        }
    }

    #endregion
}
