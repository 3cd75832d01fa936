// Stand-in for OpenTK 4's OpenGL bindings (OpenTK.Graphics.OpenGL4.GL), which no registry here serves.
// A renderer is not rebuilt: the calls are taken and do nothing on screen; names (texture, buffer,
// vertex array, shader and program ids) are handed out, and shaders compile and programs link.
using System;
using System.Threading;

namespace OpenTK.Graphics.OpenGL4
{
    public static class GL
    {
        private static int lastName;

        /// <summary>
        /// Textures, buffers, vertex arrays, shaders and programs all draw ids from this one
        /// counter, so ids start at 1 and are never reused, whereas a real GL context names each
        /// object kind separately and may reuse deleted names.
        /// </summary>
        private static int NewName() => Interlocked.Increment(ref lastName);

        public static int GenTexture() => NewName();
        public static int GenBuffer() => NewName();
        public static int GenVertexArray() => NewName();
        public static int CreateProgram() => NewName();
        public static int CreateShader(ShaderType type) => NewName();
        /// <summary>
        /// Always -1, which real GL returns only for a uniform it cannot find, so every Uniform1
        /// call here targets no location.
        /// </summary>
        public static int GetUniformLocation(int program, string name) => -1;

        public static void GetProgram(int program, GetProgramParameterName pname, out int value)
        {
            // Every link reports success and any other parameter, InfoLogLength included, reads 0,
            // unlike real GL, which reports the actual link result; GetShader fakes compiles the
            // same way.
            value = pname == GetProgramParameterName.LinkStatus ? 1 : 0;
        }

        public static void GetShader(int shader, ShaderParameter pname, out int value)
        {
            value = pname == ShaderParameter.CompileStatus ? 1 : 0;
        }

        public static void GetProgramInfoLog(int program, int bufSize, out int length, out string info)
        {
            length = 0;
            info = string.Empty;
        }

        public static void GetShaderInfoLog(int shader, int bufSize, out int length, out string info)
        {
            length = 0;
            info = string.Empty;
        }

        public static void ClearColor(float red, float green, float blue, float alpha) { }
        public static void Clear(ClearBufferMask mask) { }
        public static void UseProgram(int program) { }
        public static void Uniform1(int location, float value) { }
        public static void Uniform1(int location, int value) { }
        public static void DrawArrays(PrimitiveType mode, int first, int count) { }
        public static void EnableVertexAttribArray(int index) { }
        public static void DisableVertexAttribArray(int index) { }
        public static void VertexAttribPointer(int index, int size, VertexAttribPointerType type, bool normalized, int stride, int offset) { }
        public static void Flush() { }
        public static void AttachShader(int program, int shader) { }
        public static void DetachShader(int program, int shader) { }
        public static void BindAttribLocation(int program, int index, string name) { }
        public static void LinkProgram(int program) { }
        public static void DeleteProgram(int program) { }
        public static void ShaderSource(int shader, int count, string[] source, int[] length) { }
        public static void CompileShader(int shader) { }
        public static void DeleteShader(int shader) { }
        public static void BindTexture(TextureTarget target, int texture) { }
        public static void DeleteTexture(int texture) { }
        public static void ActiveTexture(TextureUnit texture) { }
        public static void TexParameter(TextureTarget target, TextureParameterName pname, int param) { }
        public static void TexImage2D(TextureTarget target, int level, PixelInternalFormat internalformat, int width, int height, int border, PixelFormat format, PixelType type, IntPtr pixels) { }
        public static void TexImage2D<T>(TextureTarget target, int level, PixelInternalFormat internalformat, int width, int height, int border, PixelFormat format, PixelType type, T[] pixels) where T : struct { }
        public static void BindVertexArray(int array) { }
        public static void DeleteVertexArray(int array) { }
        public static void BindBuffer(BufferTarget target, int buffer) { }
        public static void BufferData(BufferTarget target, IntPtr size, IntPtr data, BufferUsageHint usage) { }
        public static void DeleteBuffer(int buffer) { }
    }

    [Flags]
    public enum ClearBufferMask { DepthBufferBit = 0x100, ColorBufferBit = 0x4000 }
    public enum PrimitiveType { Triangles = 0x0004 }
    public enum ShaderType { FragmentShader = 0x8B30, VertexShader = 0x8B31 }
    public enum ShaderParameter { CompileStatus = 0x8B81, InfoLogLength = 0x8B84 }
    public enum GetProgramParameterName { LinkStatus = 0x8B82, InfoLogLength = 0x8B84 }
    public enum TextureTarget { Texture2D = 0x0DE1 }
    public enum TextureUnit { Texture0 = 0x84C0 }
    public enum TextureParameterName { TextureMagFilter = 0x2800, TextureMinFilter = 0x2801, TextureWrapS = 0x2802, TextureWrapT = 0x2803 }
    public enum TextureMinFilter { Linear = 0x2601 }
    public enum TextureMagFilter { Linear = 0x2601 }
    public enum TextureWrapMode { ClampToEdge = 0x812F }
    public enum PixelInternalFormat { Rgba = 0x1908 }
    public enum PixelFormat { Rgba = 0x1908, Bgra = 0x80E1 }
    public enum PixelType { UnsignedByte = 0x1401 }
    public enum BufferTarget { ArrayBuffer = 0x8892 }
    public enum BufferUsageHint { StaticDraw = 0x88E4 }
    public enum VertexAttribPointerType { Float = 0x1406 }
}
