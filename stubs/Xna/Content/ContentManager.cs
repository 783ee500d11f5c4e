// Stand-in for XNA Framework 3.1: loads assets by name from the content folder beside the program.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        private readonly Dictionary<string, object> assets = new Dictionary<string, object>();
        private readonly IServiceProvider serviceProvider;

        public ContentManager(IServiceProvider serviceProvider)
            : this(serviceProvider, string.Empty)
        {
        }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            this.serviceProvider = serviceProvider;
            this.RootDirectory = rootDirectory;
        }

        public string RootDirectory { get; set; }

        private GraphicsDevice GraphicsDevice
        {
            get { return ((IGraphicsDeviceService)this.serviceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice; }
        }

        public T Load<T>(string assetName)
        {
            object asset;
            if (!this.assets.TryGetValue(assetName, out asset))
            {
                asset = this.Read(typeof(T), assetName);
                this.assets.Add(assetName, asset);
            }
            return (T)asset;
        }

        private object Read(Type type, string assetName)
        {
            string path = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, this.RootDirectory, assetName));
            // Effects, fonts, sounds and models are made without reading any file, unlike XNA,
            // which reads compiled .xnb assets.
            if (type == typeof(Effect))
            {
                return new Effect(this.GraphicsDevice);
            }
            if (type == typeof(SpriteFont))
            {
                return new SpriteFont();
            }
            if (type == typeof(SoundEffect))
            {
                return new SoundEffect(assetName);
            }
            if (type == typeof(Model))
            {
                return new Model();
            }
            // Reads only the width and height from the PNG header, big-endian at byte offsets 16
            // and 20, and no pixels.
            if (type == typeof(Texture2D))
            {
                string file = path + ".png";
                if (!File.Exists(file))
                {
                    throw new ContentLoadException("File not found: " + file);
                }
                byte[] header = new byte[24];
                using (FileStream png = File.OpenRead(file))
                {
                    png.ReadExactly(header);
                }
                return new Texture2D(this.GraphicsDevice, BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(20)));
            }
            string directory = Path.GetDirectoryName(path);
            string[] files = Directory.Exists(directory) ? Directory.GetFiles(directory, Path.GetFileName(path) + ".*") : new string[0];
            if (files.Length != 1)
            {
                throw new ContentLoadException("No single file for asset " + assetName + " in " + directory);
            }
            // Any other type is built by passing the single file found with the asset's name to
            // that type's constructor.
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { files[0] }, null);
        }

        public void Unload()
        {
            this.assets.Clear();
        }
    }

    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message)
            : base(message)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ContentSerializerAttribute : Attribute
    {
        public bool SharedResource { get; set; }
    }
}
