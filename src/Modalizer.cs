/*
 * Fades a black tk2d sprite between transparent and 0.6 alpha using iTween value tweens whose
 * update callback writes each colour, activating or deactivating the object around the fades.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Modal background sprite that fades in and out behind a modal object
/// </summary>
public class Modalizer : MonoBehaviour
{
	private const float FadeTime = 0.1f;
	private const float EnabledAlpha = 0.6f;

	private Hashtable _fadeInAnim;
	private Hashtable _fadeOutAnim;
	private Hashtable _fadeOutSpriteAnim;
	private tk2dSprite _sprite;
	
	void Awake()
	{
		_sprite = GetComponent<tk2dSprite>();
		// The tween tables are built once and reused; onupdate sends each interpolated colour to
		// setAlpha by name.
		_fadeInAnim = iTween.Hash( "time", FadeTime, "from", new Color( 0, 0, 0, 0f ), "to", new Color( 0, 0, 0, EnabledAlpha ), "onupdate", "setAlpha", "onupdatetarget", gameObject );
		// Only this fade-out names hide as its completion callback, so the object deactivates once
		// alpha reaches zero.
		_fadeOutAnim = iTween.Hash( "time", FadeTime, "from", new Color( 0, 0, 0, EnabledAlpha ), "to", new Color( 0, 0, 0, 0f ), "onupdate", "setAlpha", "onupdatetarget", gameObject, "oncomplete", "hide", "oncompletetarget", gameObject );
		_fadeOutSpriteAnim = iTween.Hash( "time", FadeTime, "from", new Color( 0, 0, 0, EnabledAlpha ), "to", new Color( 0, 0, 0, 0f ), "onupdate", "setAlpha", "onupdatetarget", gameObject );
	}
	
	public void enable()
	{
		gameObject.SetActive( true );
		_sprite.color = new Color( 0, 0, 0, 0f );
		// Stopping running tweens first keeps an unfinished fade-out from calling hide after this
		// fade-in starts.
		iTween.Stop( gameObject );
		iTween.ValueTo( gameObject, _fadeInAnim );
	}
	
	public void disable()
	{
		iTween.Stop( gameObject );
		iTween.ValueTo( gameObject, _fadeOutAnim );
	}
	
	public void disableSpriteOnly()
	{
		iTween.Stop( gameObject );
		// Unlike disable, the object stays active afterwards, so only the sprite turns
		// transparent.
		iTween.ValueTo( gameObject, _fadeOutSpriteAnim );
	}
	
	public void enableColliderOnly()
	{
		gameObject.SetActive( true );
		_sprite.color = new Color( 0, 0, 0, 0f );
	}
	
	public void disableColliderOnly()
	{
		gameObject.SetActive( false );
	}
	
	private void setAlpha( Color c )
	{
		_sprite.color = c;
	}
	
	private void hide()
	{
		gameObject.SetActive( false );
	}
	
}
