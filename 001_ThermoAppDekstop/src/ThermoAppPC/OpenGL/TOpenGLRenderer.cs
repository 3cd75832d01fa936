/*
 * Draws one full-screen quad with OpenTK. The fragment shader turns each pixel of a source texture
 * into a gray value, looks that value up in a 256×1 gradient texture, and then applies brightness
 * and contrast. Render must run on the thread whose GL context is current. It first runs queued
 * deletions, then creates resources once through LoadResources, then applies queued texture
 * uploads before drawing. Cleanup, UpdateTexture and UpdateGradientPoints only enqueue work under
 * a lock, and their GL calls happen in the next Render. Uniform locations are read from
 * shaderProgram, so textures are loaded after the program links.
 */
using OpenTK.Graphics.OpenGL4;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using ThermoAppPC.Models;
using static ThermoAppPC.Models.TGradient;

namespace ThermoAppPC.OpenGL
{
    public class TOpenGLRenderer
    {
        /// <summary>
        /// Set only after the LoadResources action finishes, so a throw during creation makes the
        /// next Render try again; Cleanup clears it to force a rebuild.
        /// </summary>
        private bool loaded = false;
        private int shaderProgram;
        public int viewportWidth;
        public int viewportHeight;
        private int textureId; // Идентификатор текстуры для отрисовки

        private int vertexShader; // verteX
        private int fragmentShader; // pixeL
        private int textureUniform; // Идентификатор для передачи текстуры в шейдер

        private int vertexArray;
        private int vertexBuffer;
        private int[] pixelBuffers;

        private int timeLocation;

        /// <summary>
        /// GL texture name of the 256×1 gradient lookup strip, not a count of points.
        /// </summary>
        private int gradientPoints;
        private int gradientPointsUniform;
        private int numGradientPoints;
        public float Brightness { get; set; } = 0;

        private int brightnessUniform;

        public float Contrast { get; set; } = 1;
        private int contrastUniform;
        public byte[] pixelsOut;
        public byte[] pixelsOut2;

        private bool isScreenshot = false;
        public Action OnCaptureScreenshotEvent;
        public Action OnCapturVideoEvent;
        /// <summary>
        /// Two triangles that cover clip space from −1 to 1. Each vertex is 5 floats (x, y, z, then
        /// u, v), which matches the 20-byte stride in SetupVertexAttributes.
        /// </summary>
        private float[] vertices = new float[]
        {
                -1.0f,  1.0f, 0.0f, 0.0f, 1.0f,
                -1.0f, -1.0f, 0.0f, 0.0f, 0.0f,
                1.0f, -1.0f, 0.0f, 1.0f, 0.0f,
                -1.0f,  1.0f, 0.0f, 0.0f, 1.0f,
                1.0f, -1.0f, 0.0f, 1.0f, 0.0f,
                1.0f,  1.0f, 0.0f, 1.0f, 1.0f
        };

        /// <summary>
        /// Holds work handed over from other threads; Render drains both queues on the GL thread.
        /// </summary>
        private Queue<Action> deleteQueue = new Queue<Action>();
        private Queue<Action> updateQueue = new Queue<Action>();

        /// <summary>
        /// A black-to-white ramp, so until UpdateGradientPoints replaces it, the lookup returns the
        /// gray value unchanged.
        /// </summary>
        private GradientPoint[] points = new GradientPoint[]
            {
                new GradientPoint(0.0f, Color.Black),
                new GradientPoint(1.0f, Color.White),
        };

        public static TOpenGLRenderer Initialize()
        {
            return new TOpenGLRenderer();
        }

        public void LoadResources()
        {
            // Order matters: both shaders compile before the program links, and the uniform
            // locations queried here and inside LoadGradientPoints and LoadTexture need the linked
            // program.
            LoadResources(() =>
            {
                LoadVertexShader();

                LoadFragmentShader();

                CreateShaderProgramm();

                timeLocation = GL.GetUniformLocation(shaderProgram, "u_time");

                brightnessUniform = GL.GetUniformLocation(shaderProgram, "u_brightness");

                contrastUniform = GL.GetUniformLocation(shaderProgram, "u_contrast");

                var buffer = TGradient.CreateCustomGradient(points, 256, 1);
                LoadGradientPoints(buffer);

                // The initial source image is read from the application base directory;
                // UpdateTexture later replaces its contents under the same texture name.
                LoadTexture(AppDomain.CurrentDomain.BaseDirectory + "\\Resources\\Test\\Transparent.png");

                CreateVertexBuffer();
            });
        }

        public void LoadResources(Action loadResources)
        {
            if (loaded)
            {
                return;
            }
            loadResources();
            loaded = true;
        }

        /// <summary>
        /// Must run on the GL thread with the context current. Deletions queued by Cleanup run
        /// first and the resources are built again; then queued texture uploads are applied, so
        /// this frame shows them.
        /// </summary>
        public void Render()
        {
            // Deletions run first so that Cleanup's loaded = false lets LoadResources rebuild in
            // this same frame; updates run last so they target the fresh texture names.
            ProcessDeleteQueue();
            LoadResources();
            ProcessUpdateQueue();

            GL.ClearColor(0.3f, 0.7f, 0.7f, 1.0f);

            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            // The program must be in use before BindTexture and the Uniform calls, because they
            // set values on the current program.
            GL.UseProgram(shaderProgram);

            // Привязка текстуры с 1 слотом текстуры
            BindTexture(textureId, textureUniform, 0);

            // Привязка текстуры с 2
            BindTexture(gradientPoints, gradientPointsUniform, 1);

            // Передача значений в uniform переменные
            GL.Uniform1(timeLocation, Environment.TickCount % 1000 / 1000f);

            // Передача значений в uniform переменные
            GL.Uniform1(brightnessUniform, Brightness);

            // With gray 0.5, Brightness 0.1 and Contrast 2, the shader gives (0.6 − 0.5) × 2 + 0.5
            // = 0.7; Contrast 1 with Brightness 0 leaves the gradient color unchanged.
            GL.Uniform1(contrastUniform, Contrast);

            // The attribute pointers read from the buffer bound to GL_ARRAY_BUFFER, which is the
            // one CreateVertexBuffer left bound together with its vertex array.
            SetupVertexAttributes();
            // Отрисовка прямоугольника с использованием вершинного буфера
            GL.DrawArrays(PrimitiveType.Triangles, 0, 6);
            // SetupVertexAttributes enables both arrays again each frame, so disabling them here
            // leaves no enabled arrays behind between frames.
            GL.DisableVertexAttribArray(0);
            GL.DisableVertexAttribArray(1);

            UnbindTexture(0);
            UnbindTexture(1);

            GL.Flush();
        }

        private void CreateShaderProgramm()
        {
            // Создание и компиляция шейдерной программы
            shaderProgram = GL.CreateProgram();
            if (shaderProgram == 0)
            {
                throw new InvalidOperationException("Unable to create shaderProgram");
            }

            GL.AttachShader(shaderProgram, vertexShader);
            GL.AttachShader(shaderProgram, fragmentShader);

            // Matches the layout locations in the vertex shader; these bindings must be set before
            // LinkProgram to take effect.
            GL.BindAttribLocation(shaderProgram, 0, "vPosition");
            GL.BindAttribLocation(shaderProgram, 1, "vTexCoord");

            GL.LinkProgram(shaderProgram);

            var status = 0;
            GL.GetProgram(shaderProgram, GetProgramParameterName.LinkStatus, out status);
            // On link failure the log is written to the console and the program is deleted before
            // throwing, so no program name is left behind.
            if (status == 0)
            {
                var infoLength = 0;
                GL.GetProgram(shaderProgram, GetProgramParameterName.InfoLogLength, out infoLength);
                if (infoLength > 0)
                {
                    string info;
                    GL.GetProgramInfoLog(shaderProgram, infoLength, out infoLength, out info);

                    Console.Write("GL4: {0}", $"Couldn't link shaderProgram: {info}");
                }
                GL.DeleteProgram(shaderProgram);
                throw new InvalidOperationException("Unable to link shaderProgram");
            }
        }

        private void LoadVertexShader()
        {
            // The shader rotates texture coordinates about (0.5, 0.5) by about 270° and then flips
            // v, which together map (u, v) to (1 − v, 1 − u). For example, the bottom-left vertex,
            // given (0, 0), samples the texture at (1, 1), and the top-left vertex, given (0, 1),
            // samples (0, 1).
            string vertexShaderSource =
            "#version 420 core\r\n" +
            "layout (location = 0) in vec3 vPosition;\r\n" +
            "layout (location = 1) in vec2 vTexCoord;\r\n\r\n" +
            "out vec2 texCoord;\r\n\r\n" +
            "void main()\r\n" +
            "{\r\n" +
            "    gl_Position = vec4(vPosition, 1.0);\r\n\r\n" +
            "    float angle = 4.71239; // 270 in radians\r\n\r\n" +
            "    mat2 rotationMatrix = mat2(\r\n" +
            "        cos(angle), -sin(angle),\r\n" +
            "        sin(angle), cos(angle)\r\n" +
            "    );\r\n\r\n" +
            "    vec2 rotationCenter = vec2(0.5, 0.5);\r\n\r\n" +
            "    vec2 centeredCoord = vTexCoord - rotationCenter;\r\n" +
            "    vec2 rotatedCoord = rotationMatrix * centeredCoord;\r\n" +
            "    texCoord = rotatedCoord + rotationCenter;\r\n\r\n" +
            "    texCoord.y = 1.0 - texCoord.y; // Vertical flip\r\n" +
            "}";
            vertexShader = LoadShader(ShaderType.VertexShader, vertexShaderSource);
        }
        private void LoadFragmentShader()
        {
            // Gray is the mean of R, G and B and is used as the x coordinate into the gradient
            // strip. Brightness is added first, contrast then scales around 0.5, and the output
            // alpha comes from the gradient, not from the source.
            string fragmentShaderSource =
            "#version 420 core\r\n" +
            "in vec2 texCoord;\r\n\r\n" +
            "out vec4 fragColor;\r\n\r\n" +
            "uniform sampler2D textureSampler;\r\n" +
            "uniform float u_time;\r\n" +
            "uniform sampler2D gradientPoints;\r\n" + // Текстура градиентных точек
            "uniform float u_brightness;\r\n" + // Параметр яркости
            "uniform float u_contrast;\r\n" + // Параметр контраста
            "\r\n" +
            "void main()\r\n" +
            "{\r\n" +
            "    vec4 texColor = texture(textureSampler, texCoord);\r\n" +
            "\r\n" +
            "    vec3 grayscale = vec3(dot(texColor.rgb, vec3(0.333)));\r\n" +
            "    vec4 color4v = texture(gradientPoints, vec2(grayscale.r, 0.0));\r\n" +
            "\r\n" +
            "    // Apply brightness\r\n" +
            "    vec3 color = color4v.rgb + vec3(u_brightness);\r\n" +
            "\r\n" +
            "    // Apply contrast\r\n" +
            "    color = (color - 0.5) * u_contrast + 0.5;\r\n" +
            "\r\n" +
            "    // Clamp color values to [0, 1]\r\n" +
            "    color = clamp(color, 0.0, 1.0);\r\n" +
            "\r\n" +
            "    fragColor = vec4(color.rgb, color4v.a);\r\n" +
            "}";

            fragmentShader = LoadShader(ShaderType.FragmentShader, fragmentShaderSource);
        }
        private int LoadShader(ShaderType type, string source)
        {
            //Create a shader object handle of the given type, and throw if it equals 0(failed)
            var shader = GL.CreateShader(type);
            if (shader == 0)
            {
                throw new InvalidOperationException("Unable to create shader");
            }

            var status = 0;

            // Passing null lengths tells GL that the single source string is null-terminated.
            GL.ShaderSource(shader, 1, new[] { source }, (int[])null);
            GL.CompileShader(shader);

            GL.GetShader(shader, ShaderParameter.CompileStatus, out status);
            if (status == 0)
            {
                var infoLength = 0;
                GL.GetShader(shader, ShaderParameter.InfoLogLength, out infoLength);

                var info = string.Empty;

                if (infoLength > 0)
                {
                    GL.GetShaderInfoLog(shader, infoLength, out infoLength, out info);

                    Console.Write("GL4: {0}", $"Couldn't compile shader: {info}");
                }

                // The shader is deleted before throwing, and the compile log, when there is one,
                // goes into the exception message.
                GL.DeleteShader(shader);

                throw new InvalidOperationException(
                   $"Unable to compile shader of type: {type}. Log: {info}");
            }

            return shader;
        }

        private void LoadTexture(string path)
        {
            textureId = GL.GenTexture();
            GL.BindTexture(TextureTarget.Texture2D, textureId);

            using var bitmap = new Bitmap(path);
            // LockBits in Format32bppArgb stores each pixel as B, G, R, A in memory on
            // little-endian machines, which is why the upload uses PixelFormat.Bgra. Rows of
            // 4-byte pixels already meet GL's default 4-byte unpack alignment.
            var data = bitmap.LockBits(
               new Rectangle(0, 0, bitmap.Width, bitmap.Height),
               System.Drawing.Imaging.ImageLockMode.ReadOnly,
               System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, data.Width, data.Height,
               0, PixelFormat.Bgra, PixelType.UnsignedByte, data.Scan0);

            // TexImage2D has copied the pixels by the time it returns, so the bits can be unlocked
            // right after it.
            bitmap.UnlockBits(data);

            SetupTextureParameters();

            // This is the sampler's uniform location, not a texture name; it is valid because the
            // program is already linked.
            textureUniform = GL.GetUniformLocation(shaderProgram, "textureSampler");

            GL.BindTexture(TextureTarget.Texture2D, 0);
        }

        private void LoadTexture2()
        {
            // Builds a 1080×1920 test pattern in memory instead of reading a file: red = x mod 255
            // (x = 300 gives 45), green 255, blue 0, alpha 255.
            int width = 1080; // Ширина текстуры
            int height = 1920; // Высота текстуры

            // Создание буфера для данных изображения
            byte[] buffer = new byte[width * height * 4];

            // Заполнение буфера данных изображения
            Parallel.For(0, height, y =>
            {
                // Each parallel iteration writes one whole row, so no two threads touch the same
                // bytes.
                for (int x = 0; x < width; x++)
                {
                    int index = (y * width + x) * 4;
                    buffer[index++] = (byte)((x) % 255);
                    buffer[index++] = 255;
                    buffer[index++] = 0;
                    buffer[index++] = 255;
                }
            });

            // Создание текстуры и загрузка данных изображения
            textureId = GL.GenTexture();
            GL.BindTexture(TextureTarget.Texture2D, textureId);
            GL.TexImage2D(TextureTarget.Texture2D,
                          0, PixelInternalFormat.Rgba,
                          width, height,
                          0, PixelFormat.Rgba,
                          PixelType.UnsignedByte,
                          buffer);

            SetupTextureParameters();

            textureUniform = GL.GetUniformLocation(shaderProgram, "textureSampler");
            // Отвязка текстуры
            GL.BindTexture(TextureTarget.Texture2D, 0);
        }
        public void SetupTextureParameters()
        {
            SetTextureFilters();
        }

        private void SetTextureFilters()
        {
            // Uses linear minification without mipmaps. GL's default minification filter uses
            // mipmaps, and a texture with only level 0 would be incomplete under it.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);

            // Clamping keeps a gradient lookup at gray 0 or 1 from blending with the opposite end
            // of the strip.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
        }

        private void BindTexture(int _texture, int _textureUniform, int i = 0)
        {
            // Unit i is both where the texture is bound and the value given to the sampler
            // uniform; Render uses unit 0 for the source and unit 1 for the gradient.
            GL.ActiveTexture(TextureUnit.Texture0 + i);
            GL.BindTexture(TextureTarget.Texture2D, _texture);
            GL.Uniform1(_textureUniform, i);
        }

        private void UnbindTexture(int i = 0)
        {
            GL.ActiveTexture(TextureUnit.Texture0 + i);
            GL.BindTexture(TextureTarget.Texture2D, 0);
        }

        private int CreateVertexBuffer()
        {
            // Both names stay bound when this method returns, and Render's SetupVertexAttributes
            // relies on that binding.
            vertexArray = GL.GenVertexArray();
            vertexBuffer = GL.GenBuffer();

            GL.BindVertexArray(vertexArray);
            GL.BindBuffer(BufferTarget.ArrayBuffer, vertexBuffer);

            var dataSize = new IntPtr(vertices.Length * sizeof(float));
            // The vertex data is copied to unmanaged memory for BufferData and freed in finally,
            // even if the upload throws.
            var dataPoint = System.Runtime.InteropServices.Marshal.AllocHGlobal(dataSize);

            try
            {
                System.Runtime.InteropServices.Marshal.Copy(vertices, 0, dataPoint, vertices.Length);
                GL.BufferData(BufferTarget.ArrayBuffer, dataSize, dataPoint, BufferUsageHint.StaticDraw);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(dataPoint);
            }

            return vertexBuffer;
        }


        private void SetupVertexAttributes()
        {
            // Stride is 5 floats, or 20 bytes; position starts at offset 0 and texture coordinates
            // at offset 12 bytes.
            GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, sizeof(float) * 5, 0);
            GL.EnableVertexAttribArray(0);

            GL.VertexAttribPointer(1, 2, VertexAttribPointerType.Float, false, sizeof(float) * 5, sizeof(float) * 3);
            GL.EnableVertexAttribArray(1);
        }

        private void DeleteVertexBuffer()
        {
            GL.DeleteBuffer(vertexBuffer);
        }

        /// <summary>
        /// Deletions are deferred so they can run on the GL thread, where Render processes them.
        /// </summary>
        private void QueueDelete(Action deleteAction)
        {
            // Uses the same lock that ProcessDeleteQueue holds while draining, so a caller
            // enqueuing during a drain waits until the drain ends.
            lock (deleteQueue)
            {
                deleteQueue.Enqueue(deleteAction);
            }
        }

        private void ProcessDeleteQueue()
        {
            lock (deleteQueue)
            {
                // Actions run while the lock is held, so every deletion queued before this point
                // runs in this frame.
                while (deleteQueue.Count > 0)
                {
                    var deleteAction = deleteQueue.Dequeue();
                    deleteAction();
                }
            }
        }

        /// <summary>
        /// Queues the release of the buffer, vertex array, textures, shaders and program. Clearing
        /// loaded lets LoadResources build everything again.
        /// </summary>
        public void Cleanup()
        {
            QueueDelete(() =>
            {
                // Shaders are detached before the program is deleted because DetachShader needs
                // the program name; shaderProgram is reset to 0 afterwards.
                DeleteVertexBuffer();
                GL.DeleteVertexArray(vertexArray);
                DeleteTexture();
                GL.DeleteTexture(gradientPoints);
                DeleteShaders();
                GL.DeleteProgram(shaderProgram);
                shaderProgram = 0;
                // Lets the LoadResources call in the same Render build everything again.
                loaded = false;
            });
        }

        private void DeleteTexture()
        {
            GL.DeleteTexture(textureId);
        }

        private void DeleteShaders()
        {
            GL.DetachShader(shaderProgram, vertexShader);
            GL.DetachShader(shaderProgram, fragmentShader);
            GL.DeleteShader(vertexShader);
            GL.DeleteShader(fragmentShader);
        }

        private void UpdateQueue(Action updateAction)
        {
            lock (updateQueue)
            {
                updateQueue.Enqueue(updateAction);
            }
        }

        private void ProcessUpdateQueue()
        {
            lock (updateQueue)
            {
                // Runs after LoadResources in Render, so queued uploads bind the texture names
                // that exist in this frame.
                while (updateQueue.Count > 0)
                {
                    var updateAction = updateQueue.Dequeue();
                    updateAction();
                }
            }
        }

        public void UpdateTexture(byte[] imageData, int width, int height)
        {
            // imageData is captured by reference, not copied, so the bytes uploaded are whatever
            // the array holds when Render drains the queue; it must hold width × height × 4 RGBA
            // bytes.
            UpdateQueue(() =>
            {
                GL.BindTexture(TextureTarget.Texture2D, textureId);
                GL.TexImage2D(TextureTarget.Texture2D,
                              0, PixelInternalFormat.Rgba,
                              width, height,
                              0, PixelFormat.Rgba,
                              PixelType.UnsignedByte,
                              imageData);

                SetupTextureParameters();

                // Read again on each upload; because this action runs after LoadResources in
                // Render, the location comes from the current program.
                textureUniform = GL.GetUniformLocation(shaderProgram, "textureSampler");
                GL.BindTexture(TextureTarget.Texture2D, 0);
            });
        }

        public void LoadGradientPoints(byte[] buffer)
        {
            // Expects 256 × 1 × 4 = 1024 bytes, the size that CreateCustomGradient(points, 256, 1)
            // returns.
            gradientPoints = GL.GenTexture();
            GL.BindTexture(TextureTarget.Texture2D, gradientPoints);
            GL.TexImage2D(TextureTarget.Texture2D,
                 0, PixelInternalFormat.Rgba,
                 256, 1,
                 0, PixelFormat.Rgba,
                 PixelType.UnsignedByte,
                 buffer);

            SetupTextureParameters();

            gradientPointsUniform = GL.GetUniformLocation(shaderProgram, "gradientPoints");
            // Отвязка текстуры
            GL.BindTexture(TextureTarget.Texture2D, 0);
        }

        public void UpdateGradientPoints(byte[] buffer)
        {
            // Queued like UpdateTexture; the new colors appear in the first Render after this
            // call, and the buffer is likewise captured without a copy.
            UpdateQueue(() =>
            {
                GL.BindTexture(TextureTarget.Texture2D, gradientPoints);
                GL.TexImage2D(TextureTarget.Texture2D,
                        0, PixelInternalFormat.Rgba,
                        256, 1,
                        0, PixelFormat.Rgba,
                        PixelType.UnsignedByte,
                        buffer);

                SetupTextureParameters();

                gradientPointsUniform = GL.GetUniformLocation(shaderProgram, "gradientPoints");
                GL.BindTexture(TextureTarget.Texture2D, 0);
            });
        }

        public void CaptureScreenshot()
        {
            isScreenshot = true;
        }
    }
}
