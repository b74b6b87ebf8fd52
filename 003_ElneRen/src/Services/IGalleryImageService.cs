/*
 * Three parameterless select methods, each paired by name with an event of its own args type;
 * since the methods return void, selections arrive only through the events.
 */
using System;
namespace ElneRen.Services
{
    public interface IGalleryImageService
    {
        void SelectImage();
        void SelectPostImage();
        void SelectSfondoImage();
        event EventHandler<ImageSourceEventArgs> ImageSelected;
        event EventHandler<ImagePostSourceEventArgs> ImagePostSelected;
        event EventHandler<ImageSfondoSourceEventArgs> ImageSfondoSelected;
    }
}
