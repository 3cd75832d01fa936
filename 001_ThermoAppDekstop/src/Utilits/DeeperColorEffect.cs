/*
 * WPF pixel-shader effect that loads a compiled shader from Utilits\DeeperColor\DeeperColor.ps
 * under the application base directory. The shader reads one image from sampler register 0 through
 * the Input property.
 */
using System;
using System.Windows.Media.Effects;
using System.Windows;
using System.Windows.Media;

namespace ThermoAppDekstop.Utilits
{
    public class DeeperColorEffect : ShaderEffect
    {
        // Короткое имя сборки
        private static string m_assemblyShortName;
        private static string AssemblyShortName
        {
            get
            {
                if (m_assemblyShortName == null)
                {
                    // Computed on first access: the assembly's display name is cut at its first
                    // comma, leaving only the simple name.
                    m_assemblyShortName = typeof(DeeperColorEffect).Assembly.ToString().Split(',')[0];
                }
                
                return m_assemblyShortName;
            }
        }

        // Свойство входного изображения (обязательно, используется другими эффектами в композиции)
        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        /// <summary>
        /// Register 0 ties Input to the shader's first sampler.
        /// </summary>
        public static DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(DeeperColorEffect), 0);

        public DeeperColorEffect()
        {
            Uri shaderUri = new Uri(AppDomain.CurrentDomain.BaseDirectory + "\\Utilits\\DeeperColor\\DeeperColor.ps", UriKind.Absolute);

            PixelShader = new() { UriSource = shaderUri };
            // Sends the current Input value to the shader so it is set before the first render.
            UpdateShaderValue(InputProperty);
        }
    }
}
