using System;
using ValneRex;
using UnityEngine;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Media;
using SelvoVel;

namespace SelvoVel.Test_JungleHabitat
{
    /// <summary>
    /// Test_JungleHabitat class.
    /// Test variant of SelvoVel.JungleHabitat.JungleHabitat that loads its own scene bundle before the base scene.
    /// </summary>
    [ActivityVisibility( ReleaseLevel.InDevelopment, ReleaseVisibility.Hidden )]
    public class Test_JungleHabitat : SelvoVel.JungleHabitat.JungleHabitat
    { 
        /// <summary>
        /// This is null until LoadScene runs.
        /// </summary>
        private IScene _testScene ;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SelvoVel.Test_JungleHabitat.Test_JungleHabitat"/> class.
        /// </summary>
        /// <param name="dependencies">Dependencies.</param>
        /// <param name="cameras">Cameras.</param>
        public Test_JungleHabitat( SelvoVel.ActivityDependencies dependencies, ICameras cameras )
            : base ( dependencies, cameras )
        {}
        #endregion Constructors

        /// <summary>
        /// One time load the scene.
        /// </summary>
        public override void LoadScene()
        {	
			_testScene = InitializeScene( "Test_JungleHabitat" ); // bundle name.
            // The base scene loads only after this bundle raises Loaded, so the test bundle's
            // content is in place first; if Loaded never fires, the base scene is never loaded.
            _testScene.Loaded += new Action(()=>
			{
                base.LoadScene();
            } );
					
        }


        /// <summary>
        /// Un-load the scene. 
        /// </summary>
        protected override void UnloadBundle()
        {
            // The check covers an unload that runs before LoadScene has set the field. The test
            // bundle is released before the base bundle, the reverse of the load order.
            if( _testScene != null ) _testScene.UnloadBundle();
            base.UnloadBundle(); 
        }

    }
}
