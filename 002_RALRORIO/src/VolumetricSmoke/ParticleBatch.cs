using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO.Framework;

namespace RALRORIO.VolumetricSmoke
{
    internal class ParticleBatch
    {
        #region Структура данных о частицах

        private struct Particle
        {
            // позиция частицы
            public Vector3 Position;

            public float Scale;
            public float Opaque;
            public Vector3 Velocity;
            public float ScaleVelocity;
        }

        #endregion

        /// <summary>
        /// графический адаптер
        /// </summary>
        private readonly GraphicsDevice graphicsDevice;

        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="billboardBatch"></param>
        /// <param name="content"></param>
        public ParticleBatch(BillboardBatch billboardBatch, ContentManager content)
        {
            this.graphicsDevice = billboardBatch.GraphicsDevice;
            this.billboardBatch = billboardBatch;
        }

        /// <summary>
        /// список частиц
        /// </summary>
        Particle[] particles = new Particle[0x8000]; // 32768

        /// <summary>
        /// количество частиц
        /// </summary>
        int countParticles;

        /// <summary>
        /// случайные данные для применения
        /// </summary>
        Random random = new Random();

        /// <summary>
        /// фабрика система отображения частиц 
        /// </summary>
        private readonly BillboardBatch billboardBatch;

        /// <summary>
        /// трансформация объекта из локальных координат в мировые
        /// </summary>
        public Matrix World = Matrix.Identity;

        /// <summary>
        /// перспектива местоположения камеры
        /// </summary>
        public Matrix View = Matrix.Identity;

        /// <summary>
        /// проекция из трехмерного мира в двумерную корзину на экране
        /// </summary>
        public Matrix Projection = Matrix.Identity;

        /// <summary>
        /// добавление частицы
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public bool AddParticle(Vector3 position)
        {
            // при переполнении контейнера сбросить
            if (countParticles >= particles.Length)
                return false;

            #region заполнение данных частицы

            // заполнить данными
            particles[countParticles].Position = position;
            particles[countParticles].Scale = random.NextSingle();
            particles[countParticles].Opaque = 1f;

            // возможно конечно в формуле перемудрил с параметрами
            particles[countParticles].Velocity.X = random.NextSingle()*4 - 2;
            particles[countParticles].Velocity.Y = random.NextSingle()*3 + 1;
            particles[countParticles].Velocity.Z = random.NextSingle()*4 - 2;
            particles[countParticles].Velocity *= 0.3f;

            // масштаб частицевого дыма
            particles[countParticles].ScaleVelocity = random.NextSingle()*0.9f;
            particles[countParticles].ScaleVelocity *= particles[countParticles].ScaleVelocity*0.5f;

            #endregion

            // следующая
            countParticles++;

            return true;
        }

        public void Draw()
        {
            // обновить состояние
            billboardBatch.World = World;
            billboardBatch.View = View;
            billboardBatch.Projection = Projection;

            // нарисовать все частицы
            billboardBatch.Begin();
            for (int i = 0; i < countParticles; i++)
                billboardBatch.Draw(particles[i].Position, particles[i].Scale, particles[i].Opaque);
            billboardBatch.End();
        }

        public void RemoveAt(ref int index)
        {
            // скинуть элемент
            particles[index--] = particles[--countParticles];
        }

        public void Update()
        {
            // обновить все частицы
            for (int i = 0; i < countParticles; i++)
            {
                particles[i].Position += particles[i].Velocity;
                particles[i].Scale += particles[i].ScaleVelocity;
                particles[i].Velocity *= 0.99f;

                // добавить новых скоростей
                particles[i].Velocity.X += random.NextSingle()*0.5f - 0.25f;
                particles[i].Velocity.Y += random.NextSingle()*0.4f - 0.2f;
                particles[i].Velocity.Z += random.NextSingle()*0.3f - 0.15f;
                particles[i].Opaque *= 0.98f;

                if (particles[i].Opaque < 0.02f)
                    RemoveAt(ref i);
            }
        }
    }
}
