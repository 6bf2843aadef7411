using System.Windows;
using PeldaRa.Document;
using Assembly = System.Reflection.Assembly;
using T = PeldaRa;

namespace PeldaRa.Hardware.Microscope
{
}
