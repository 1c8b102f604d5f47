<%@ Application Inherits="SELVANO.SELVANOSuite.QuaveFen.Global" Language="C#" %>
