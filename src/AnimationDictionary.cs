/*
 * Loads a sprite-sheet texture and an XML frame list, then maps each frame name to its grid cell
 * so a named frame can be turned into a new SpriteTile pointing at that cell. The constructor does
 * all the file work. GetFrame by name afterwards is only a dictionary lookup.
 * CleanUpAnimationDictionary and the finalizer release the texture objects.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace EarthAssault
{
    public class AnimationDictionary
    {
        /// <summary>
        /// Frame name to (column, row) cell in the texture grid, with row 0 at the bottom of the
        /// sheet.
        /// </summary>
        private Dictionary<string, Vector2i> _spritesDictionary;
        private Texture2D _framesTexture;
        private TextureInfo _textureInfo;

        private int _frameWidth;

        private int _frameHeight;

        public TextureInfo dictionaryTextureInfo
        { 
            get
            {
                return _textureInfo;
            }
        }

        public AnimationDictionary (string XMLFileNameWithPath, string textureNameWithPath, int numberOfColumnsInTheSpriteSheet, int numberOfRowsInTheSpriteSheet, int frameWidth, int frameHeight)
        {
            _frameWidth = frameWidth;
            _frameHeight = frameHeight;

            // The whole file is read into a string, and the streams are closed before parsing.
            FileStream FStream = File.Open (XMLFileNameWithPath, FileMode.Open, FileAccess.Read);
            StreamReader SReader = new StreamReader (FStream);
            string text = SReader.ReadToEnd ();

            SReader.Close ();
            FStream.Close ();

            XDocument xml = XDocument.Parse (text);
            // Each sprite element needs n, x, y, w and h attributes. x and y are pixel positions
            // counted from the top of the sheet.
            var sprites = from sprite in xml.Root.Elements ("sprite")
                          select new {
                Name = sprite.Attribute ("n").Value,
                X1 = (int)sprite.Attribute ("x"),
                Y1 = (int)sprite.Attribute ("y"),
                Height = (int)sprite.Attribute ("h"),
                Width = (int)sprite.Attribute ("w")
            };

            _spritesDictionary = new Dictionary<string, Vector2i> ();

            foreach (var sprite in sprites)
                _spritesDictionary.Add (sprite.Name, new Vector2i (sprite.X1 / sprite.Width, numberOfRowsInTheSpriteSheet - 1 - sprite.Y1 / sprite.Height));
            
            _framesTexture = new Texture2D(textureNameWithPath, false);
            _textureInfo = new TextureInfo (_framesTexture, new Vector2i (numberOfColumnsInTheSpriteSheet, numberOfRowsInTheSpriteSheet));
        }

        public void CleanUpAnimationDictionary ()
        {
            _framesTexture.Dispose ();
            _textureInfo.Dispose ();
            _spritesDictionary.Clear ();
        }

        ~AnimationDictionary()
        {
            _framesTexture.Dispose();
            _textureInfo.Dispose ();
            _spritesDictionary.Clear ();
        }

        //Return animation frame depending on animation frame name
        //Requires x and y location of the frame texture in the full sprite sheet
        private SpriteTile GetFrame(int x, int y)
        {
            var frame = new SpriteTile(_textureInfo);
            frame.TileIndex2D = new Vector2i(x, y);
            // Sizes the quad to the frame's pixel size, so the tile draws at native size before
            // any Scale.
            frame.Quad.S = new Vector2(_frameWidth, _frameHeight);

            return frame;
        }

        public SpriteTile GetFrame(string frameName)
        {
            // An unknown name throws KeyNotFoundException. Each call builds a fresh SpriteTile.
            return GetFrame (_spritesDictionary [frameName].X, _spritesDictionary [frameName].Y);
        }
    }
}
