using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO.Framework;

namespace RALRORIO.VolumetricSmoke
{
    /// <summary>
    /// массив для отрисовки item-ов 
    /// </summary>
    internal class BillboardBatch
    {
        #region Меняющиясь данные

        /// <summary>
        /// количество примитивов(квадраты)
        /// при каждом Begin количество сбрасывается
        /// при добавлении происходит проверка количества
        /// и выход из функции Draw
        /// </summary>
        int primitives;

        /// <summary>
        /// данные вершин
        /// </summary>
        private readonly Vertex[] vertices = new Vertex[0x20000];

        #endregion

        #region константы

        /// <summary>
        /// максимальное содержимое массива элементов вершин
        /// </summary>
        private const int MaximumPrimitives = 0x8000;

        private const int VerticesPerPrimitive = 4;
        private const int IndicesPerPrimitive = 6;

        /// <summary>
        /// параметры данных - выбор места или обнуление
        /// </summary>
        private const SetDataOptions Options = SetDataOptions.None;

        #endregion

        #region Данные для отрисовки

        /// <summary>
        /// матрицы конфигурации проекции изображения
        /// изображение в трехмерном мире - текущие поверхности моделей,
        /// вид экрана камеры, матрица проекции из трехмерного мира в двумерный
        /// </summary>
        public Matrix World = Matrix.Identity;

        public Matrix View = Matrix.Identity;
        public Matrix Projection = Matrix.Identity;

        #endregion

        #region Графическая библиотека XNA

        /// <summary>
        /// платформенное ядро 3д рисования
        /// </summary>
        private readonly GraphicsDevice graphicsDevice;

        private readonly ContentManager content;

        /// <summary>
        /// графический эффект
        /// </summary>
        private readonly Effect effect;

        /// <summary>
        /// индексы вершин
        /// </summary>
        private IndexBuffer ib;

        /// <summary>
        /// хранение вершин для отрисовки
        /// </summary>
        private VertexBufferStream vb;

        private VertexBuffer vbTexcoords;

        /// <summary>
        /// формат описания вершин
        /// </summary>
        private readonly VertexDeclaration declaration;

        /// <summary>
        /// проход при отрисовке графическим адаптером
        /// </summary>
        private readonly EffectPass pass;

        /// <summary>
        /// координаты текстуры для каждой вершины
        /// </summary>
        readonly Vector2[] texCoords = new Vector2[0x20000];

        /// <summary>
        /// массив индексов для связывания вершин в квадраты
        /// </summary>
        readonly int[] indices = new int[0x30000];

        #endregion

        /// <summary>
        /// конструктор доступа ко всем вызовам объекта
        /// по сути не добавляет ничего такого, что уже не было бы доступно
        /// </summary>
        /// <param name="graphicsDevice"></param>
        /// <param name="content"></param>
        public BillboardBatch(GraphicsDevice graphicsDevice, ContentManager content)
        {
            this.graphicsDevice = graphicsDevice;
            this.content = content;
            effect = content.Load<Effect>("Smoke/BillboardBatch");
            pass = effect.CurrentTechnique.Passes["Billboard"];

            #region Описание структура описания вершин

            declaration = new VertexDeclaration(
                graphicsDevice,
                new[]
                    {
                        //  координаты вершины в пространстве
                        new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position,0),
                        //  координаты текстуры
                        new VertexElement(0, sizeof(float)*3, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate,2),
                        //  из второго потока данных - координаты растягивания/сжатия изображения
                        new VertexElement(1, 0, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate,0)
                    }
                );

            #endregion

            //  когда устройство сбрасывает вызов контента единичного в начале
            graphicsDevice.DeviceReset += graphicsDevice_DeviceReset;
            // имитируем сброс устройства
            graphicsDevice_DeviceReset(this, EventArgs.Empty);
        }

        /// <summary>
        /// при RestDeviceEvent из XNA-Framework глобально сбрасываются буферы
        /// и заполняются по новой
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void graphicsDevice_DeviceReset(object sender, EventArgs e)
        {
            if (ib != null)
            {
                ib.Dispose();
                vb.Dispose();
                vbTexcoords.Dispose();
            }

            ib = new IndexBuffer(graphicsDevice, typeof(Int32), indices.Length, BufferUsage.WriteOnly);

            //  буферизация по вершинам вместо квадратов, 4 вштуки обычно выделена
            vb = new VertexBufferStream(graphicsDevice, typeof(Vertex), vertices.Length*VerticesPerPrimitive,
                                        BufferUsage.WriteOnly);
            vbTexcoords = new VertexBuffer(graphicsDevice, typeof(Vector2), vertices.Length, BufferUsage.WriteOnly);

            int q = 0;
            // заполняем данными массив координат текстуры
            for (q = 0; q < texCoords.Length; q += 4)
            {
                // левая верхняя
                texCoords[q] = new Vector2(0, 0);
                // правая верхняя
                texCoords[q + 1] = new Vector2(1, 0);
                // нижняя левая
                texCoords[q + 2] = new Vector2(0, 1);
                // нижняя правая
                texCoords[q + 3] = new Vector2(1, 1);
            }

            // заполняем массив индексов
            int i = 0;
            int index = 0;
            while (i < indices.Length)
            {
                // индексы заполняются полосой с вырожденными треугольниками
                indices[i] = index;
                indices[i + 1] = index;
                indices[i + 2] = (index + 1);
                indices[i + 3] = (index + 2);
                indices[i + 4] = (index + 3);
                indices[i + 5] = (index + 3);
                i += 6;
                index += 4;
            }

            //  заполняем буферы стандартными данными
            ib.SetData(indices);
            vbTexcoords.SetData(texCoords);
        }

        /// <summary>
        /// Графическое устройство, связанное с объектом
        /// </summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsDevice; }
        }

        #region Vertex struct

        [StructLayout(LayoutKind.Sequential)]
        private struct Vertex
        {
            public Vector3 Center;
            public float Scale;
            public float Opaque;
        }

        #endregion

        /// <summary>
        /// Нарисовать
        /// </summary>
        /// <param name="position"></param>
        /// <param name="scale"></param>
        /// <param name="opaque"></param>
        public void Draw(Vector3 position, float scale, float opaque)
        {
            //  сбрасываемся, если вдруг массив переполнился
            if (primitives >= MaximumPrimitives)
                return;

            int i = primitives*VerticesPerPrimitive;
            // left top
            vertices[i].Center = position;
            vertices[i].Scale = scale;
            vertices[i].Opaque = opaque;
            // set remaining vertices with same defaults
            vertices[i + 1] = vertices[i + 2] = vertices[i + 3] = vertices[i];

            primitives++;
        }

        public void Begin()
        {
            // обнуляем счетчики отрисованных квадратов
            primitives = 0;
        }

        public void End()
        {
            // если надо обновить данные..
            if (primitives > 0)
            {
                //  обновить траснформацию
                Matrix customBillboardMatrix =  Matrix.Multiply(World, View);
                Matrix transform = Matrix.Invert(customBillboardMatrix);
                effect.Parameters["Transform"].SetValue(transform);
                effect.Parameters["WorldViewProjection"].SetValue(customBillboardMatrix*Projection);

                // сброс эффекта и замещающего состояния
                effect.Begin();
                pass.Begin();

                // обновить вершинные буферы
                graphicsDevice.VertexDeclaration = declaration;
                graphicsDevice.Vertices[1].SetSource(vbTexcoords, 0, declaration.GetVertexStrideSize(1));
                //  установить буфер индексов
                graphicsDevice.Indices = ib;
                // отрисовать массив квадратов - billboard
                vb.DrawIndexedPrimitives(0, PrimitiveType.TriangleStrip, vertices, 0, primitives*VerticesPerPrimitive, 0, (primitives*IndicesPerPrimitive) - 2);

                pass.End();
                effect.End();
                graphicsDevice.Vertices[0].SetSource(null, 0, 0);
            }
        }
    }
}
