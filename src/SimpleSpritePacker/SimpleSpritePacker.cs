/*
 * Editor-side data for a sprite packer. SPAction records one pending add or remove, along with its
 * resource and sprite info. SPSpriteInfo pairs a source asset with its packed sprite and derives a
 * display name and a size from whichever is set. It orders infos by that name.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace SimpleSpritePacker
{
	[Serializable]
	public class SPAction
	{
		public enum ActionType
		{
			Sprite_Add,
			Sprite_Remove,
		}

		public ActionType actionType;
		public UnityEngine.Object resource;
		public SPSpriteInfo spriteInfo;
	}

	[Serializable]
	public class SPSpriteInfo : System.IComparable<SPSpriteInfo>
	{
		#region ==== Members

		public UnityEngine.Object source;
		public Sprite targetSprite;

		public string name
		{
			get
			{
				// The packed sprite's name wins, then the source's name, and an empty string is
				// returned when both are null.
				if (this.targetSprite != null)
				{
					return this.targetSprite.name;
				}
				if (this.source != null)
				{
					return this.source.name;
				}
				return string.Empty;
			}
		}

		public Vector2 sizeForComparison
		{
			get
			{
				// A non-null source decides the size even when targetSprite is set; a source that
				// is neither Texture2D nor Sprite gives Vector2.zero.
				if (this.source != null)
				{
					if (this.source is Texture2D)
					{
						return new Vector2(((Texture2D) this.source).width, ((Texture2D) this.source).height);
					}
					if (this.source is Sprite)
					{
						return (this.source as Sprite).rect.size;
					}
				}
				else if (this.targetSprite != null)
				{
					return this.targetSprite.rect.size;
				}
				return Vector2.zero;
			}
		}

		#endregion //=== Members


		#region ==== Interfaces

		public int CompareTo(SPSpriteInfo other)
		{
			// Uses culture-sensitive string comparison of name, so sorting a list of infos orders
			// them by sprite or source name.
			return this.name.CompareTo(other.name);
		}

		#endregion //=== Interfaces
	}
}
