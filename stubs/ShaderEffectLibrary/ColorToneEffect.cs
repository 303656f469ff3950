// Stand-in for ShaderEffectLibrary's ColorToneEffect: its color properties for BaseLayoutEngine's highlight; the pixel shader passes the element through unchanged (no color toning).
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace ShaderEffectLibrary
{
    public class ColorToneEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(ColorToneEffect), 0);
        public static readonly DependencyProperty DarkColorProperty = DependencyProperty.Register("DarkColor", typeof(Color), typeof(ColorToneEffect),
            new UIPropertyMetadata(Colors.Black, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty LightColorProperty = DependencyProperty.Register("LightColor", typeof(Color), typeof(ColorToneEffect),
            new UIPropertyMetadata(Colors.White, PixelShaderConstantCallback(1)));

        /// <summary>
        /// ps_2_0 byte code of: texld r0, t0, s0; mov oC0, r0 (the input sampled as it is).
        /// </summary>
        private static readonly uint[] s_passThroughShader =
        {
            0xFFFF0200,
            0x0200001F, 0x80000000, 0xB0030000,
            0x0200001F, 0x90000000, 0xA00F0800,
            0x03000042, 0x800F0000, 0xB0E40000, 0xA0E40800,
            0x02000001, 0x800F0800, 0x80E40000,
            0x0000FFFF
        };

        private static readonly PixelShader s_pixelShader = createPixelShader();

        public ColorToneEffect()
        {
            PixelShader = s_pixelShader;
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(DarkColorProperty);
            UpdateShaderValue(LightColorProperty);
        }

        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        public Color DarkColor
        {
            get { return (Color)GetValue(DarkColorProperty); }
            set { SetValue(DarkColorProperty, value); }
        }

        public Color LightColor
        {
            get { return (Color)GetValue(LightColorProperty); }
            set { SetValue(LightColorProperty, value); }
        }

        private static PixelShader createPixelShader()
        {
            byte[] code = new byte[s_passThroughShader.Length * 4];
            Buffer.BlockCopy(s_passThroughShader, 0, code, 0, code.Length);
            PixelShader pixelShader = new PixelShader();
            pixelShader.SetStreamSource(new MemoryStream(code));
            return pixelShader;
        }
    }
}
