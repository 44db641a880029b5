/*
 * Camera views that a vehicle camera mode can be set to.
 */
namespace EVP
{
    public enum CameraType
    {
        FIRST_PERSON,
        HOOD,
        SELOON
    }
}
