/*
 * Adds left mirror, right mirror and back view transforms to the inherited view configuration.
 */
using EVP;
using UnityEngine;

namespace EVP
{
    public class VehicleConfig : VehicleViewConfig
    {
        public Transform leftMirrorView;
        public Transform rightMirrorView;
        public Transform backView;
    }
}
