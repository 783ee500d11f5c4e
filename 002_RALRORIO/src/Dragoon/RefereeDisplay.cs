using System.Diagnostics;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO.Framework;

namespace RALRORIO.Dragoon
{
	class RefereeDisplay : DrawableGameComponent
	{
		SpriteBatch spriteBatch;
		SpriteFont font;
		CustomSpriteFont brushFont;

		readonly StringBuilder text = new StringBuilder(32);

		public Referee Referee;

		public RefereeDisplay(Game game)
			: base(game)
		{
		}

		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch(GraphicsDevice);
			font = Game.Content.Load<SpriteFont>("default");
			brushFont = new CustomSpriteFont(Game.Content.Load<Texture2D>("BrushFont"));
			base.LoadContent();
		}

		public override void Update(GameTime gameTime)
		{
			// The Referee's state advances here, so bouts progress only while this component
			// updates.
			this.Referee.Update();
			base.Update(gameTime);
		}

		[Conditional("TRACE")]
		void DrawDebugRoundInfo()
		{
			// The 1280 baseline makes a 1920-wide viewport give scale 1.5.
			float scale = GraphicsDevice.Viewport.Width * (1.0f / 1280);
			Helper.Clear(text);
			text.Append("R:");
			text.AppendCustom(Referee.Round);
			brushFont.DrawString(text, new Vector2(32, 32), Color.Green, 0.25f * scale);
		}

		public bool CopyrightVisible;

		public override void Draw(GameTime gameTime)
		{
			float scale = GraphicsDevice.Viewport.Width * (1.0f / 1280);
			if (CopyrightVisible)
			{
				string copyright = "©2008-2010 RALRORIO";
				float copyrightScale = 0.30f;
				// Sits 96 scaled units from the left. Its top is 24 scaled units plus one scaled
				// line height above the bottom edge.
				brushFont.DrawString(copyright, new Vector2(0, GraphicsDevice.Viewport.Height) + new Vector2(96, -24 - brushFont.LineHeight * copyrightScale) * scale, new Color(32, 32, 32), copyrightScale * scale);
			}
			// Result text shows throughout Result and CloseResult, until InitializeBout resets it
			// to Undecided.
			if (Referee.Result != BoutResult.Undecided)
			{
				Vector2 v = new Vector2(GraphicsDevice.Viewport.Width * 0.5f, 320 * scale);
				switch (Referee.Result)
				{
					case BoutResult.Drew:
						Helper.Set(text, "Drew");
						break;
					case BoutResult.LeftWon:
						// The winner line is chosen by the costume index, which must be 0 or 1 for
						// the two entries in wonStrings.
						Helper.Set(text, wonStrings[Referee.Left.CostumePlayer.Current]);
						break;
					case BoutResult.RightWon:
						Helper.Set(text, wonStrings[Referee.Right.CostumePlayer.Current]);
						break;
					case BoutResult.Undecided:
						Helper.Clear(text);
						break;
					default:
						break;
				}
				// Centering subtracts half the measured width from the screen middle.
				v.X -= this.brushFont.MeasureString(text, scale).X * 0.5f;
				this.brushFont.DrawString(text, v, Color.White, scale);
			}
			if (Referee.Message.Length > 0)
			{
				// Message sits at 256 scaled units, above the result line at 320.
				Vector2 v = new Vector2(GraphicsDevice.Viewport.Width * 0.5f, 256 * scale);
				v.X -= brushFont.MeasureString(Referee.Message, scale).X * 0.5f;
				this.brushFont.DrawString(Referee.Message, v, Color.White, scale);
			}
			base.Draw(gameTime);
		}

		static readonly string[] wonStrings = new string[]{
			"Lulie Skylight Won",
			"Lulie Candlelight Won",
		};
	}
}
