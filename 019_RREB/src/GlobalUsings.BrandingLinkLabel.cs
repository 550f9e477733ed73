// Names that mean BrandingLinkLabel everywhere in the terminal and are declared nowhere under that name.
global using AdvancedLink = AdvancedControls.BrandingLinkLabel;
